/*
 * Expanding sphere trigger that shakes the camera of each player or ship it reaches. Start records
 * the collider's radius and uses it as the maximum. Update then grows the radius from zero by that
 * amount per second, so full size is reached in about a second.
 */
using UnityEngine;

public class TriggerShakeCamera : MonoBehaviour
{
    [SerializeField] private float duration;

    [SerializeField] private float magnitude;

    [SerializeField] private float widthMax;

    private float width;

    private float originWidth;

    private void Start()
    {
        originWidth = GetComponent<SphereCollider>().radius;

        // This replaces any widthMax set in the Inspector.
        widthMax = originWidth;
    }

    private void Update()
    {
        if (width < widthMax)
        {
            // With a radius of 4, width is 2 after half a second; the last step can pass widthMax
            // by up to one frame's growth.
            width += originWidth * Time.deltaTime;

            GetComponent<SphereCollider>().radius = width;
        }
    }

    private void OnTriggerEnter(Collider other) {
        // Ground players are matched by the collider's own tag, ships by the root's tag; a
        // magnitude of 0.1 gives 0.1 on the ground camera and 0.01 on fpsGO.
        if (other.tag == "GroundPlayer")
        {
            if (other.transform.root.GetComponent<GroundPlayerSystem>().fpsCamera != null && other.transform.root.GetComponent<GroundPlayerSystem>().fpsCamera.GetComponent<ShakeCamera>() != null)
            {
                other.transform.root.GetComponent<GroundPlayerSystem>().fpsCamera.GetComponent<ShakeCamera>().Shaking(duration, magnitude);
            }

            if(other.transform.root.GetComponent<GroundPlayerSystem>().fpsGO != null && other.transform.root.GetComponent<GroundPlayerSystem>().fpsGO.GetComponent<ShakeCamera>() != null)
            {
                other.transform.root.GetComponent<GroundPlayerSystem>().fpsGO.GetComponent<ShakeCamera>().Shaking(duration, magnitude / 10);
            }
        }
        else if(other.transform.root.tag == "Ship") {
            if(other.transform.root.GetComponent<SP_ShipSystem>().tpsCamera.activeSelf)
            {
                // Only the active ship camera shakes, with third-person checked first: a magnitude
                // of 0.1 gives 1 there, or 0.2 in first person.
                other.transform.root.GetComponent<SP_ShipSystem>().tpsCamera.GetComponent<ShakeCamera>().Shaking(duration, magnitude * 10);
            }
            else if(other.transform.root.GetComponent<SP_ShipSystem>().fpsCamera.activeSelf)
            {
                other.transform.root.GetComponent<SP_ShipSystem>().fpsCamera.GetComponent<ShakeCamera>().Shaking(duration, magnitude * 2);
            }
        }
    }
}
