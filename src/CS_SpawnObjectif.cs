/*
 * On the server, spawns every configured objective prefab at its spawn point and configures its
 * CS_Objectif with durability, ticket flag, team and a reference back to this spawner. Each
 * exterior or interior objective's transform is added to the matching target list before it is
 * network-spawned. After spawning, the first five entries' durabilities become durabilityMax.
 * Update then keeps the synced curDurability equal to the sum of the live objectives'
 * durabilities.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class CS_SpawnObjectif : NetworkBehaviour
{
    public List<Transform> targetsExt = new List<Transform>();
    public List<Transform> targetsInt = new List<Transform>();

    /// <summary>
    /// Returns a new array built from the list on each call, so callers cannot change the list
    /// through it.
    /// </summary>
    public Transform[] GetObjectifsExt { get { return targetsExt.ToArray(); } }
    public Transform[] GetObjectifsInt { get { return targetsInt.ToArray(); } }


    public Team team;

    /// <summary>
    /// True while a SetCurdura run is in progress, so Update does not start a second one.
    /// </summary>
    private bool lockCoroutine;
    [SyncVar]
    public float curDurability;
    [HideInInspector]
    public float durabilityMax;

    /// <summary>
    /// Start writes each spawned CS_Objectif into its entry's refObjectif, which SetCurdura later
    /// reads.
    /// </summary>
    [SerializeField] private List<CS_ObjectifSpawned> objectifList;


    // Start is called before the first frame update
    void Start()
    {
        if (isServer)
        {
            foreach (CS_ObjectifSpawned curInstance in objectifList)
            {
                GameObject objectifSpawned = Instantiate(curInstance.pfObjectif, curInstance.spawnPoint.position, curInstance.spawnPoint.rotation);
                curInstance.refObjectif = objectifSpawned.GetComponent<CS_Objectif>();

                // Set Durability
                objectifSpawned.GetComponent<CS_Objectif>().durability = curInstance.durability;

                objectifSpawned.GetComponent<CS_Objectif>().loseTicketOnDestroy = curInstance.loseTicketOnDestroy;

                // Set Team
                objectifSpawned.GetComponent<CS_Objectif>().team = team;

                // Set SpawnerRef
                objectifSpawned.GetComponent<CS_Objectif>().objectifSpawner = this;

                // Set is target
                switch (objectifSpawned.GetComponent<CS_Objectif>().Type)
                {
                    case ObjectifType.exterior:
                        targetsExt.Add(objectifSpawned.transform);
                        break;
                    case ObjectifType.interior:
                        targetsInt.Add(objectifSpawned.transform);
                        break;
                    default:
                        break;
                }

                NetworkServer.Spawn(objectifSpawned);
            }

            // Requires at least five entries, and only the first five count: durabilities 20, 20,
            // 20, 20, 20 give a maximum of 100.
            durabilityMax = objectifList[0].durability + objectifList[1].durability + objectifList[2].durability + objectifList[3].durability + objectifList[4].durability;    // 100% Armor base
            curDurability = durabilityMax;

        }
    }

    private void Update() 
    {
        if (isServer)
        {
            if (!lockCoroutine)
            {
                lockCoroutine = true;
                StartCoroutine(SetCurdura());
            }          
        }
    }
    private IEnumerator SetCurdura()
    {
        // Reset first so each run is a fresh sum instead of adding onto the previous total.
        curDurability = 0f;

        for(int i = 0; i < objectifList.Count; i++)
        {
            // Reads the current durability of each spawned objective: 30, 20 and 0 left gives 50.
            curDurability = curDurability + objectifList[i].refObjectif.durability;
        }

        lockCoroutine = false;

        yield return new WaitForSeconds(2f);
    }
}
