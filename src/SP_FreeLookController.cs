/*
 * Rotates a free-look follow target from mouse motion with smoothing, zooms the free-look camera
 * with the scroll wheel, and keeps the target beside the ship root. It does nothing unless the
 * ship system's free-look flag is set. Each call handles one step, and rotation builds up across
 * calls.
 */
using Cinemachine;
using UnityEngine;

public class SP_FreeLookController : MonoBehaviour
{
    [SerializeField] private float sensitivity = 3.0f;
    [SerializeField] private float scrollSensitivity = 100.0f;
    [SerializeField] private float distanceToTarget = 3.0f;


    private SP_ShipSystem systeme;
    private Vector3 smoothVelocity = Vector3.zero;
    private float smoothness = 0.3f;
    private Vector2 rotation = Vector2.zero;
    private Vector3 currentRotation;


    void Start()
    {
        systeme = this.GetComponent<SP_ShipSystem>();
    }
    public void FreeLookController()
    {
        if (systeme.isFreeLook)
        {
            // Multiplying by sensitivity scales raw mouse axes into degrees added per call.
            Vector2 playerMouseInput = new Vector2(Input.GetAxis("Mouse X") * sensitivity, Input.GetAxis("Mouse Y") * sensitivity);

            // Horizontal mouse motion drives yaw with its sign flipped, and vertical motion drives
            // pitch; neither value is clamped, so they grow without limit.
            rotation.y -= playerMouseInput.x;
            rotation.x += playerMouseInput.y;

            Vector3 target = new Vector3(rotation.x, rotation.y, transform.rotation.z);

            // SmoothDamp moves the shown angles toward the target over about smoothness seconds,
            // so the view trails the input.
            currentRotation = Vector3.SmoothDamp(currentRotation, target, ref smoothVelocity, smoothness);

            systeme.freeLookFollow.transform.localEulerAngles = new Vector3(currentRotation.x, currentRotation.y, transform.rotation.z);

            var virtualCameraBody = systeme.freeLookCamera.GetComponent<CinemachineVirtualCamera>().GetCinemachineComponent(CinemachineCore.Stage.Body);

            if (virtualCameraBody is Cinemachine3rdPersonFollow)
            {
                // Scrolling zooms only while the distance is at least 1; a step that takes it
                // below 1 is put back to 1 on the next call.
                if ((virtualCameraBody as Cinemachine3rdPersonFollow).CameraDistance >= 1f)
                {
                    (virtualCameraBody as Cinemachine3rdPersonFollow).CameraDistance -= Input.mouseScrollDelta.y * scrollSensitivity * Time.deltaTime;
                }
                else
                {
                    (virtualCameraBody as Cinemachine3rdPersonFollow).CameraDistance = 1f;
                }
            }

            // The follow point sits one unit behind the ship root along its own forward direction.
            systeme.freeLookFollow.transform.position = transform.root.position - systeme.freeLookFollow.transform.forward;
        }
    }
}
