/*
 * Keeps one AI ship alive on the server: whenever the tracked ship is gone it instantiates a
 * random prefab at this object's pose, gives it the team, starts its AI without a path and
 * registers it.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class SpaceSpawnIA : NetworkBehaviour
{
    [SerializeField] private List<GameObject> pfShips;
    [SerializeField] private Team team;
    [SerializeField] [SyncVar] private GameObject shipClone;

    /// <summary>
    /// As a space ShipSpawner does, the server spawns a ship as soon as the tracked one is gone.
    /// </summary>
    void Update()
    {
        if (isServer && shipClone == null) CmdSpawnShip();
    }

    private void CmdSpawnShip()
    {
        if (isServer)
        {
            // With int bounds the maximum is excluded, so every index from 0 to Count-1 can be
            // picked; an empty list fails on the indexing below.
            int _indexRandom = Random.Range(0, pfShips.Count);
            GameObject _shipObject = Instantiate(pfShips[_indexRandom], transform.position, transform.rotation);
            _shipObject.GetComponent<SP_ShipSystem>().team = team;

            NetworkServer.Spawn(_shipObject);
            _shipObject.GetComponent<SP_ShipSystem>().InitStartIA();
            _shipObject.GetComponent<BaseShipIA>().InitWithoutPath(null);
            _shipObject.GetComponent<BaseShipIA>().enabled = true;
            shipClone = _shipObject;

            ShipEntityManager.Instance.Register(_shipObject.GetComponent<SP_ShipSystem>());
        }
    }
}
