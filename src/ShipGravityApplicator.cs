/*
 * Trigger volume that tags ships entering it with a configured team's capitol and resets that to
 * NONE on exit. The server also sets the ship's canLand flag to match. A ModelsActivator on the
 * parent, if any, is told which models to show for the object crossing.
 */
using UnityEngine;
using Mirror;

public class ShipGravityApplicator : NetworkBehaviour
{
    [SerializeField] private Team capitol;

    void OnTriggerEnter(Collider other)
    {
        if (other.GetComponentInParent<SP_ShipSystem>())
        {
            other.GetComponentInParent<SP_ShipSystem>().whichCapitol = capitol;
            // GetComponentInParent lets the hit collider be any child of the ship, and only the
            // server writes canLand.
            if (isServer)
            {
                if (NetworkServer.active)
                {
                    CmdCanLand(other.gameObject, true);
                }
            }
        }

        // Runs for any object crossing, ship or not, whenever the parent holds a ModelsActivator.
        if(transform.parent != null)
        {
            if (transform.parent.TryGetComponent(out ModelsActivator models))
            {
                models.EnableInside(other.gameObject);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.GetComponentInParent<SP_ShipSystem>())
        {
            other.GetComponentInParent<SP_ShipSystem>().whichCapitol = Team.NONE;
            if (isServer)
            {
                if (NetworkServer.active)
                {
                    CmdCanLand(other.gameObject, false);
                }
            }
        }

        if (transform.parent != null)
        {
            if (transform.parent.TryGetComponent(out ModelsActivator models))
            {
                models.EnableOutside(other.gameObject);
            }
        }
    }

    [Server]
    private void CmdCanLand(GameObject obj, bool value)
    {
        obj.GetComponentInParent<SP_ShipSystem>().canLand = value;
    }


}
