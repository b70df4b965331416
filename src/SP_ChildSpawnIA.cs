/*
 * On the server, spawns AI each time this trigger stays in contact with ground while the ship is
 * able to land.
 */
using Mirror;
using UnityEngine;

public class SP_ChildSpawnIA : MonoBehaviour
{
    [SerializeField] private ShipSpawnIAGround IaSpawner;
    [SerializeField] private NetworkIdentity net;


    void OnTriggerStay(Collider other)
    {
        if (net != null && net.isServer && IaSpawner != null && IaSpawner.system.canLand)
        {
            // Either the touched collider or its hierarchy root may carry the Ground tag.
            if (other.transform.root.tag == "Ground" || other.tag == "Ground")
            {
                IaSpawner.SpawnIA();
            }
        }
    }
}
