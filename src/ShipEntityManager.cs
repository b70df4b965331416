/*
 * Keeps a registry of live ships without duplicates, reached through a singleton that creates its
 * own host object when none exists. Turrets read the list to find enemies in range.
 */
using UnityEngine;
using Mirror;
using System.Collections.Generic;

public class ShipEntityManager : NetworkBehaviour
{
    private static ShipEntityManager instance;

    [SerializeField]
    private List<SP_ShipSystem> totalShipList = new List<SP_ShipSystem>();
    public SP_ShipSystem[] shipList
    {
        // A new array is built on every read, so callers can loop over it while ships register or
        // unregister.
        get { return totalShipList.ToArray(); }
    }


    public static ShipEntityManager Instance
    {
        get
        {
            if (instance == null) //auto-generate
            {
                GameObject managerObject = new GameObject("@ShipEntityManager");
                instance = managerObject.AddComponent<ShipEntityManager>();
            }
            return instance;
        }
    }


    public void Register(SP_ShipSystem entity)
    {
        // Skips duplicates, so each ship is listed at most once.
        if (!totalShipList.Contains(entity))
        {
            totalShipList.Add(entity);
        }
    }

    public void UnRegister(SP_ShipSystem entity)
    {
        if (totalShipList.Contains(entity))
        {
            totalShipList.Remove(entity);
        }
    }
}
