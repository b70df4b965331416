using System.Collections.Generic;
using UnityEngine;
using Mirror;

public partial class TurretSpawner : NetworkBehaviour
{
    [SerializeField] private SP_ShipSystem systeme;

    [SerializeField] private GameObject pfTurret;           //Prefab turret to be spawn
    [SerializeField] private GameObject pfTurretCanon;           //Prefab turretCanon to be spawn
    [SerializeField] private GameObject pfTurretDropShipUp;           //Prefab turretDropShipUp to be spawn

    public List<Transform> posToSpawns;                     //List of pos for turret spawn

    public List<Transform> posSecondCockpit;
    int countSpawn;                                         //Count actual number of turret spawned.

    


    /// <summary>
    /// Net IDs of spawned turrets, synced so that clients can resolve them in OnTurretListUpdated.
    /// </summary>
    public readonly SyncList<uint> turretsId = new SyncList<uint>();


    public override void OnStartClient()
    {
        base.OnStartClient();

        //Turrets are in an array and are synchronized with SyncList
        turretsId.Callback += OnTurretListUpdated;

        // Items already present when the client starts raise no callback, so they are replayed as
        // adds here.
        for (int i = 0; i < turretsId.Count; i++)
        {
            OnTurretListUpdated(SyncList<uint>.Operation.OP_ADD, i, default, turretsId[i]);
        }
    }

    public override void OnStartServer()
    {
        /*
         The initial spawning is performed by the server in OnStartServer. 
         This is necessary to perform the spawn before the initial synchronization. 
         This avoids race conditions between SyncUpdateCallback and initial spawn.
        */
        if (NetworkServer.active)
        {
            // Spawn server side
            foreach (Transform pos in posToSpawns)
            {
                GameObject turret = null;

                //Spawn CloseCombat TakeOff positon
                if(posToSpawns.IndexOf(pos) == posToSpawns.Count - 1)
                {
                    if(pfTurretDropShipUp != null) 
                        turret = Instantiate(pfTurretDropShipUp, pos.position, pos.rotation);
                }
                else if(posToSpawns.IndexOf(pos) == 0 || posToSpawns.IndexOf(pos) == 1)
                {
                    //Spawn Top-100 turret
                    if(pfTurretCanon != null)
                    {
                        turret = Instantiate(pfTurretCanon, pos.position, pos.rotation);
                        turret.GetComponent<TT_TurretSystem>().isUpsideDown = true;
                    }
                }
                else
                {
                    //Spawn normal turret
                    if(pfTurret != null) 
                    { 
                        turret = Instantiate(pfTurret, pos.position, pos.rotation);
                        turret.GetComponent<TT_TurretSystem>().isUpsideDown = true;
                    }
                }
                // When the prefab is null, the slot is skipped and countSpawn does not advance, so
                // index and slot position can differ.
                if (turret != null)
                {
                    // Link, team and index are set before Spawn so that the initial SyncVar state
                    // already carries them.
                    turret.GetComponent<TT_TurretSystem>().link = gameObject;
                    turret.GetComponent<TT_TurretSystem>().team = systeme.team;

                    turret.GetComponent<TT_TurretSystem>().SetRenderer(systeme.team);

                    //send turret index in his own system for distribution
                    turret.GetComponent<TT_TurretSystem>().index = countSpawn;
                    //Server spawn
                    NetworkServer.Spawn(turret);
                    //Add spwaner id for distribution
                        turretsId.Add(turret.GetComponent<NetworkIdentity>().netId);
                    //number of turret spawned
                    countSpawn ++;
                }
            }
        }
    }

    /// <summary>
    /// Gives a client's copy of each spawned turret its ship and colour, which the server set on its own copy.
    /// </summary>
    void OnTurretListUpdated(SyncList<uint>.Operation op, int index, uint oldId, uint newId)
    {
        if (op == SyncList<uint>.Operation.OP_ADD && NetworkClient.spawned.TryGetValue(newId, out NetworkIdentity turret))
        {
            turret.GetComponent<TT_TurretSystem>().link = gameObject;
            turret.GetComponent<TT_TurretSystem>().SetRenderer(systeme.team);
        }
    }
}
