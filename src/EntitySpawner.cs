/*
 * Spawns the ground AI soldiers of both teams on the server. The first Update on an active server
 * spawns nbRed red and nbBlue blue soldiers once. Each soldier is instantiated at the next spawn
 * point from the AIManager's team list and given its capitol, a name from aiName and a defense
 * flag. It is then added to the manager's team list, spawned on the network, and its netId is
 * recorded in ServerGameManager's list for that team.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;

public class EntitySpawner : NetworkBehaviour
{
    /// <summary>
    /// Set in Awake, so if several spawners exist, the last one to run Awake is the one held here.
    /// </summary>
    public static EntitySpawner instance { get; private set; }
    public GameObject redPrefab;
    public GameObject bluePrefab;
    [HideInInspector]
    public AIManager manager; 

    [SerializeField]
    int nbRed;
    [SerializeField]
    int nbBlue;
    [SerializeField]
    AIName aiName;
    int spawnerID;

    bool firstSpawn = true;

    private void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // SpawnAI reads manager. Update runs only after Start, so manager is set before the first
        // spawn.
        manager = GetComponent<AIManager>();
    }

    private void Update()
    {
        // This is checked every frame until the server is active, and then it runs once;
        // firstSpawn stops it from repeating.
        if (firstSpawn && NetworkServer.active)
        {
            SpawnAI(nbRed, Team.RED, Team.RED);
            SpawnAI(nbBlue, Team.BLUE, Team.BLUE);
            firstSpawn = false; 
        }
    }

    #region Spawn

    public void SpawnAI(int nbAI, Team team, Team capitol)
    {
        if (!isServer || !NetworkServer.active)
            return;

        // These counters are local, so they restart at zero on every call. The tenth soldier of a
        // call and every one after it get defense set to true. For example, nbAI = 12 makes
        // soldiers 10, 11 and 12 defenders and leaves 9 not defending. A team other than RED or
        // BLUE spawns nothing.
        int cptBlue = 0;
        int cptRed = 0;
        bool blueDefense = false;
        bool redDefense = false;

        for (int i = 0; i < nbAI; i++)
        {
            if (team == Team.RED)
            {
                cptRed++;
                if(cptRed == 10)
                {
                    redDefense = true;
                }
                CreateNewAI(redPrefab, manager.redAI, manager.redSpawn, capitol, redDefense);
            }
            else if (team == Team.BLUE)
            {
                cptBlue++;
                if (cptBlue == 10)
                {
                    blueDefense = true;
                }
                CreateNewAI(bluePrefab, manager.blueAI, manager.blueSpawn, capitol, blueDefense);
            }
        }
    }

    void CreateNewAI(GameObject prefab, List<GameObject> team, List<Transform> spawn, Team capitol, bool defense)
    {
        // spawnerID is shared by both teams, so one left past a shorter list's end by the other
        // team's longer list starts this list over.
        if (spawnerID >= spawn.Count)
        {
            spawnerID = 0;
        }
        GameObject respawn = Instantiate(prefab, spawn[spawnerID].transform.position, Quaternion.identity);
        GroundAI groundAI = respawn.GetComponent<GroundAI>();
        groundAI.capitol = capitol;
        groundAI.nameAI = aiName.GetName();
        groundAI.defenseMode = defense;
        // The name is written to the synced field before Spawn, so clients get it together with
        // the spawned object.
        respawn.GetComponent<Net_AIWorldUI>().NetworkaiName = groundAI.nameAI;
        team.Add(respawn);
        NetworkServer.Spawn(respawn);


        // Spawn points are used in turn and wrap around. With 3 points, successive soldiers use 0,
        // 1, 2, 0.
        spawnerID++;
        if (spawnerID == spawn.Count)
        {
            spawnerID = 0;
        }

        // The list is compared by reference. Any list other than manager.blueAI has its soldiers
        // recorded as red.
        if (team == manager.blueAI)
        {
            ServerGameManager.instance.blueTeamAIPlayerNetID.Add(respawn.GetComponent<NetworkIdentity>().netId);
        }
        else
        {
            ServerGameManager.instance.redTeamAIPlayerNetID.Add(respawn.GetComponent<NetworkIdentity>().netId);
        }
    }
    #endregion



    public string GetName()
    {
        return (aiName.GetName());
    }
}
