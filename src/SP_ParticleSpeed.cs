/*
 * Shows a speed particle effect while the ship moves fast enough, on the instance with authority
 * only.
 */
using Mirror;
using UnityEngine;

public class SP_ParticleSpeed : NetworkBehaviour
{
    [SerializeField] private ParticleSystem particle;

    private Rigidbody rb;

    void Start()
    {
        rb = this.GetComponent<Rigidbody>();
    }

    void Update()
    {
        if (hasAuthority)
        {
            // The effect shows at a speed of 10 or more, with the speed measured in units per
            // second.
            if (rb.velocity.magnitude >= 10)
            {
                particle.gameObject.SetActive(true);
            }
            else
            {
                particle.gameObject.SetActive(false);
            }
        }
    }
}
