/*
 * Preloads AI troops into a ship's seat places and later drops them as spawned ground AI. On Start
 * every place but the last two is marked taken with no player and counted as stocked. SpawnIA runs
 * only on the server and only when the ship's current capitol differs from its own team. It then
 * frees each stocked place from index 0 up and spawns a team AI at that place's exit.
 */
using UnityEngine;
using Mirror;

public class ShipSpawnIAGround : NetworkBehaviour
{
    /// <summary>
    /// Counts places filled by CmdSetIa and not yet emptied; CmdIA walks this many leading place
    /// indices.
    /// </summary>
    [SerializeField] [SyncVar] private int IaStoked;

    public SP_ShipSystem system;

    [SerializeField] private SP_PlaceManager placeManager;

    public bool canDrop;

    private void Start()
    {
        CmdSetIa();
    }

    void Update()
    {
    }

    private void CmdSetIa()
    {
        // Leaves the last two places free: with 6 places, indices 0 to 3 are filled and IaStoked
        // becomes 4; fewer than three places fill none.
        for (int i = 0; i < placeManager.places.Count - 2; i++)
        {
            placeManager.places[i].slot.SetActive(true);

            placeManager.places[i].isOccupied = true;
            // With no player set, FindFreePlace skips these places only because isOccupied is
            // true.
            placeManager.places[i].currentPlayer = null;
            placeManager.count = placeManager.count + 1;
            IaStoked = IaStoked + 1;
        }
    }

    public void SpawnIA()
    {
        if (isServer)
        {
            if (IaStoked > 0)
            {
                if (system.whichCapitol != system.team)
                {
                    // Copied because CmdIA decrements IaStoked inside the loop; bounding on it
                    // directly would stop halfway, e.g. 4 stocked would drop only 2.
                    int stoked = IaStoked;
                    for (int i = 0; i < stoked; i++)
                    {
                        CmdIA(i);
                    }
                }
            }
        }
    }

    [Server]
    private void CmdIA(int index)
    {
        if (isServer)
        {
            if (NetworkServer.active)
            {
                placeManager.places[index].slot.SetActive(false);
                placeManager.places[index].isOccupied = false;
                placeManager.places[index].currentPlayer = null;
                placeManager.count = placeManager.count - 1;
                IaStoked = IaStoked - 1;

                GameObject _aiObjectClone = null;
                // Any team other than BLUE gets the red prefab.
                if (system.team == Team.BLUE) //BLUE
                {
                    _aiObjectClone = Instantiate(EntitySpawner.instance.bluePrefab, placeManager.places[index].exit.position, placeManager.places[index].exit.rotation);
                }
                else
                {
                    _aiObjectClone = Instantiate(EntitySpawner.instance.redPrefab, placeManager.places[index].exit.position, placeManager.places[index].exit.rotation);
                }

                if (_aiObjectClone != null)
                {
                    _aiObjectClone.GetComponent<GroundAI>().capitol = system.whichCapitol;
                    _aiObjectClone.GetComponent<GroundAI>().nameAI = EntitySpawner.instance.GetName();
                    _aiObjectClone.GetComponent<Net_AIWorldUI>().aiName = _aiObjectClone.GetComponent<GroundAI>().nameAI;
                    if (system.type == SP_ShipSystem.ShipType.DROPSHIP)
                    {
                        _aiObjectClone.GetComponent<GroundAI>().fromDropShip = true;
                    }

                    // The list is chosen by the spawned prefab's GroundAI team, not by
                    // system.team.
                    if (_aiObjectClone.GetComponent<GroundAI>().team == Team.BLUE)
                    {
                        EntitySpawner.instance.manager.blueAI.Add(_aiObjectClone);
                    }
                    else if (_aiObjectClone.GetComponent<GroundAI>().team == Team.RED)
                    {
                        EntitySpawner.instance.manager.redAI.Add(_aiObjectClone);
                    }

                    // Mirror assigns the netId during Spawn, so it is read only after this call.
                    NetworkServer.Spawn(_aiObjectClone);
                    if (_aiObjectClone.GetComponent<GroundAI>().team == Team.BLUE)
                    {
                        ServerGameManager.instance.blueTeamAIPlayerNetID.Add(_aiObjectClone.GetComponent<NetworkIdentity>().netId);
                    }
                    else
                    {
                        ServerGameManager.instance.redTeamAIPlayerNetID.Add(_aiObjectClone.GetComponent<NetworkIdentity>().netId);
                    }
                }
            }
        }
    }
}
