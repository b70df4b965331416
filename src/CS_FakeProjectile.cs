/*
 * Homing decorative projectile: Init, called right after Instantiate, sets its target and aim
 * offset; it then steers toward that point and is destroyed when it hits the target's own collider
 * or after 15 seconds.
 */
using UnityEngine;

public class CS_FakeProjectile : MonoBehaviour
{
    [SerializeField] private float speed;
    public GameObject owner;
    public Transform target;
    public Vector3 random;

    private Rigidbody rb;

    public void Init(GameObject _owner, Transform _target, Vector3 _random)
    {
        owner = _owner;
        target = _target;
        random = _random;
    }

    private void OnCollisionEnter(Collision collision)
    {
        if(collision.collider.gameObject == target.gameObject)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        rb = GetComponent<Rigidbody>();
        Destroy(gameObject, 15f);
    }

    // Update is called once per frame
    void Update()
    {
        Quaternion rot = Quaternion.LookRotation((target.position + random) - transform.position);
        // speed serves both as the turn rate in degrees per second here and as the velocity in
        // units per second in FixedUpdate.
        rb.MoveRotation(Quaternion.RotateTowards(transform.rotation, rot, speed * Time.deltaTime));
    }

    private void FixedUpdate()
    {
        rb.velocity = transform.forward * speed;
    }
}
