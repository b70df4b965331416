/*
 * Moves a tracer object along its own forward axis each frame at the given speed, and destroys it
 * once it has reached or passed the hit point.
 */
using UnityEngine;

public class BulletTracer : MonoBehaviour
{
    public Vector3 hitPos;
    public Vector3 hitDir;
    public float speed;

    public void Init(Vector3 _hitPos, Vector3 _hitDir, float _speed)
    {
        hitPos = _hitPos;
        hitDir = _hitDir;
        speed = _speed;
    }

    void Update()
    {
        transform.position += transform.forward * speed * Time.deltaTime;

        // The dot product becomes zero or negative once the direction to hitPos stops pointing
        // forward, which happens the moment the tracer passes it.
        if (Vector3.Dot((hitPos-transform.position).normalized, transform.forward) <= 0)
        {
            Destroy(gameObject);
        }
    }
}
