/*
 * Forwards trigger contacts with ships, ground and asteroids to the SP_SurfaceCollider in a
 * parent, ignoring contacts with the objects of the three assigned colliders.
 */
using UnityEngine;

public class SP_ChildCollider : MonoBehaviour
{
    [SerializeField] Collider collide;
    [SerializeField] Collider colliderIA;
    [SerializeField] Collider colliderShieldExt;

    private void OnTriggerEnter(Collider collision)
    {
        if (collision.transform.root.tag == "Ship" || collision.transform.root.tag == "Ground" || collision.tag == "Asteroid" || collision.tag == "Ground")
        {
            // A zero vector is passed as the hit position, so only the contacting object is
            // reported.
            if (collision.gameObject != collide.gameObject && collision.gameObject != colliderIA.gameObject && collision.gameObject != colliderShieldExt.gameObject)
                GetComponentInParent<SP_SurfaceCollider>().OnCollisionDetection(Vector3.zero, collision.gameObject);
        }
    }
}
