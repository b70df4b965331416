/*
 * Flashes a hit marker and plays the "Hitmarker" sound on the owning client whenever other code
 * sets hasHit. Update polls the flag, starts the Hit coroutine, then clears the flag so that each
 * set produces one flash. The ship system takes precedence over the turret system when both are
 * assigned.
 */
using System.Collections;

using UnityEngine;

public class SP_DammageFeedBack : MonoBehaviour
{
    [SerializeField] private GameObject hitmaker;
    [SerializeField] private SP_ShipSystem SP_system;
    [SerializeField] private TT_TurretSystem TT_system;

    public bool hasHit;

    private void Start()
    {
        // Starts hidden so the marker shows only during a flash.
        hitmaker.SetActive(false);
    }

    void Update()
    {
        if (SP_system != null)
        {
            if (SP_system.hasAuthority && hasHit)
            {
                StartCoroutine(Hit());
                // Cleared immediately so the coroutine is not started again on the next frame.
                hasHit = false;
            }
        }
        else if (TT_system != null)
        {
            if (TT_system.hasAuthority && hasHit)
            {
                StartCoroutine(Hit());
                hasHit = false;
            }
        }
    }

    public IEnumerator Hit()
    {
        if (SP_system != null)
        {
            SP_system.soundManager.PlaySound("Hitmarker");
        }

        if (TT_system != null)
        {
            TT_system.soundManager.PlaySound("Hitmarker");
        }
        hitmaker.SetActive(true);
        // 0.05 s is about three frames at 60 fps.
        yield return new WaitForSeconds(0.05f);
        hitmaker.SetActive(false);
    }
}
