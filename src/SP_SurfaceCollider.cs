/*
 * On the server only, turns a contact reported by a child trigger into damage to this ship's
 * SP_ShipSystem, scaled by the ship's own speed.
 */
using UnityEngine;
using Mirror;

public class SP_SurfaceCollider : NetworkBehaviour
{
    public void OnCollisionDetection(Vector3 hitpos, GameObject dammager)
    {
        if (isServer)
        {
            float velo = GetComponent<Rigidbody>().velocity.magnitude;
            // Below speed 10 nothing happens; at speed 15 the damage is 30.
            if (velo >= 10f)
            {
                GetComponent<SP_ShipSystem>().CmdTakeDamage(velo*2, hitpos, dammager);
            }
        }
    }
}
