/*
 * Drives both teams' ground AI each frame, with each team's opponents as targets: the red roster
 * is checked against blue AI and blue ground players, then the reverse. For every unit, UpdateTeam
 * first handles death: it credits a kill, schedules a respawn, drops the unit's net ID and
 * destroys it. For living units it picks a target in priority order: the target from a help call,
 * a free hunter ship, a visible enemy, an objective, then a patrol point. CallForHelp fills
 * per-team help lists and stores a shared target that the next UpdateTeam pass applies.
 * RespawnUnit replaces the dead unit's roster entry with the new instance and registers it with
 * Mirror's server.
 */
using Mirror;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIManager : MonoBehaviour
{
    #region Attributes (1)

    #endregion Attributes

    #region Singleton

    /// <summary>
    /// Set in Awake; whichever AIManager wakes last is the one reached through it.
    /// </summary>
    public static AIManager instance
    {
        get; private set;
    }

    /// <summary>
    /// Team rosters iterated by UpdateTeam; entries may be null or destroyed and are skipped.
    /// </summary>
    [HideInInspector] public List<GameObject> redAI = new List<GameObject>();
    [HideInInspector] public List<GameObject> blueAI = new List<GameObject>();
    /// <summary>
    /// Units near a caller for help, waiting for the team's help target; each is removed once
    /// served.
    /// </summary>
    private List<GameObject> blueHelp = new List<GameObject>();
    private List<GameObject> redHelp = new List<GameObject>();
    /// <summary>
    /// Target of the most recent CallForHelp for each team, passed to UpdateTeam every frame.
    /// </summary>
    private GameObject blueTarget;
    private GameObject redTarget;

    [SerializeField] private CS_SpawnObjectif blueObjectifs;
    [SerializeField] private CS_SpawnObjectif redObjectifs;

    public List<Transform> redSpawn = new List<Transform>();
    public List<Transform> blueSpawn = new List<Transform>();
    [SerializeField] private GameObject redPrefab;
    [SerializeField] private GameObject bluePrefab;

    /// <summary>
    /// Patrol points indexed by GroundAI.direction, chosen by the unit's capitol.
    /// </summary>
    public List<GameObject> patrolCapitalRed = new List<GameObject>();
    public List<GameObject> patrolCapitalBlue = new List<GameObject>();

    public EndCameraManager endCameraManager;

    private void Awake()
    {
        instance = this;
    }

    #endregion Singleton

    #region Public Methods (1)

    // Update is called once per frame
    void Update()
    {
        UpdateTeam(redAI, blueAI, ServerGameManager.instance.blueTeamGroundPlayer, redHelp, redTarget);
        UpdateTeam(blueAI, redAI, ServerGameManager.instance.redTeamGroundPlayer, blueHelp, blueTarget);
    }

    #endregion Public Methods

    /// <summary>
    /// Treats the dead AI's current target as its killer, and credits it only when that target is a
    /// networked object carrying a GroundPlayerSystem: lastFrag gets the AI's name and playerKill
    /// grows by one.
    /// </summary>
    private void AddKillScoreToKiller(GroundAI _ai)
    {
        if (_ai.currentTarget != null)
        {
            if (_ai.currentTarget.GetComponent<NetworkIdentity>() == null || NetworkServer.spawned[_ai.currentTarget.GetComponent<NetworkIdentity>().netId].GetComponent<GroundPlayerSystem>() == null)
            {
                return;
            }
            NetworkServer.spawned[_ai.currentTarget.GetComponent<NetworkIdentity>().netId].GetComponent<GroundPlayerSystem>().networkPlayer.lastFrag = _ai.nameAI;
            NetworkServer.spawned[_ai.currentTarget.GetComponent<NetworkIdentity>().netId].GetComponent<GroundPlayerSystem>().networkPlayer.playerKill = NetworkServer.spawned[_ai.currentTarget.GetComponent<NetworkIdentity>().netId].GetComponent<GroundPlayerSystem>().networkPlayer.playerKill + 1;
        }
    }

    #region TEAM
    /// <summary>
    /// Runs every unit in the team through death handling, then target selection. target is the
    /// team's help target, and help lists the units waiting for it.
    /// </summary>
    private void UpdateTeam(List<GameObject> team, List<GameObject> targetsAI, List<GameObject> targetsPlayer, List<GameObject> help, GameObject target)
    {
        GroundAI ai;
        for (int i = 0; i < team.Count; i++)
        {
            if (team[i] != null && team[i].GetComponent<GroundAI>() != null)
            {
                ai = team[i].GetComponent<GroundAI>();
                // Respawn when hp = 0 of ground unit
                if (ai.hp <= 0)
                {
                    AddKillScoreToKiller(ai);

                    if (help.Contains(team[i]))
                    {
                        help.Remove(team[i]);
                    }

                    // Units that came from a drop ship are destroyed without a respawn.
                    if (ai.fromDropShip == false)
                    {
                        StartCoroutine(Respawn(team[i], ai.team, ai.nameAI, ai.defenseMode));
                    }

                    if (team[i].GetComponent<GroundAI>().team == Team.BLUE)
                    {
                        ServerGameManager.instance.blueTeamAIPlayerNetID.Remove(team[i].GetComponent<NetworkIdentity>().netId);
                    }
                    else
                    {
                        ServerGameManager.instance.redTeamAIPlayerNetID.Remove(team[i].GetComponent<NetworkIdentity>().netId);
                    }
                    Destroy(team[i]);
                    // Destroyed objects compare equal to null in Unity, so this entry is skipped
                    // on later passes until RespawnUnit removes it.
                    continue;
                }

                // Target the player ship when he enter
                if (help.Contains(team[i]))
                {
                    // The help target overrides whatever the unit was doing, and the unit is
                    // removed so this happens once per call.
                    ai.currentTarget = target;
                    ai.ResetShipTimer();
                    help.Remove(team[i]);
                }

                // A ship is sought only by a unit that is not defending, not aimed at a human, not
                // under attack, and allowed to enter ships.
                if (ai.defenseMode == false && ai.IsTargetHuman(ai.currentTarget, targetsAI, targetsPlayer) == false && ai.isAttacked == false && ai.canEnterShip == true)
                {
                    if (ai.team == Team.RED)
                    {
                        TargetShip(ai);
                    }
                    else if (ai.team == Team.BLUE)
                    {
                        TargetShip(ai);
                    }
                }

                // The fallback chain runs only when the unit has neither a ship nor a human as its
                // target and is not under attack.
                if (ai.IsTargetShip(ai.currentTarget, ShipEntityManager.Instance.shipList) == false && ai.isAttacked == false && ai.IsTargetHuman(ai.currentTarget, targetsAI, targetsPlayer) == false)
                {
                    GameObject tmp = FindTarget(ai, targetsAI, targetsPlayer);
                    // Target an AI / Player
                    if (tmp != null && ai.CanShootTarget(tmp, ai.IsTargetObjectif(ai.currentTarget, GetObjectifs(ai.team))))
                    {
                        ai.currentTarget = tmp;
                        ai.canEnterShip = false;
                    }
                    // Go to objectif
                    else if (ai.capitol != ai.team && ObjectifLeft(ai.team))
                    {
                        if (ai.team == Team.BLUE)
                        {
                            ai.currentTarget = ai.FindObjectif(blueObjectifs.GetObjectifsInt);
                        }
                        else
                        {
                            ai.currentTarget = ai.FindObjectif(redObjectifs.GetObjectifsInt);
                        }
                        ai.canEnterShip = false;
                    }
                    else if (ai.direction >= 0)
                    {
                        if (ai.capitol == Team.RED)
                        {
                            ai.Patrol(patrolCapitalRed);
                            ai.currentTarget = patrolCapitalRed[ai.direction];
                        }
                        else
                        {
                            ai.Patrol(patrolCapitalBlue);
                            ai.currentTarget = patrolCapitalBlue[ai.direction];
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Players are searched first with 90 passed to IsTargetInFront, then AI with 180, and the last
    /// match in each list wins. Example: if players A and B are both in front, B is returned and AI
    /// are never checked.
    /// </summary>
    private GameObject FindTarget(GroundAI unit, List<GameObject> targetsAI, List<GameObject> targetsPlayer)
    {
        GameObject res = null;

        foreach (GameObject target in targetsPlayer)
        {
            if (target != null && unit.IsTargetInFront(target, 90))
            {
                res = target;
            }
        }
        if (res != null)
        {
            return res;
        }
        foreach (GameObject target in targetsAI)
        {
            if (target != null && unit.IsTargetInFront(target, 180))
            {
                res = target;
            }
        }

        return res;
    }

    /// <summary>
    /// Returns the opposing team's AI roster; any team other than BLUE gets blueAI.
    /// </summary>
    public List<GameObject> GetTargetsAI(Team team)
    {
        if (team == Team.BLUE)
        {
            return redAI;
        }

        return blueAI;
    }

    public List<GameObject> GetTargetsPlayer(Team team)
    {
        if (team == Team.BLUE)
        {
            return ServerGameManager.instance.redTeamGroundPlayer;
        }

        return ServerGameManager.instance.blueTeamGroundPlayer;
    }

    /// <summary>
    /// Unlike the two getters above, this returns the unit's own team's objectives.
    /// </summary>
    public Transform[] GetObjectifs(Team team)
    {
        if (team == Team.BLUE)
        {
            return blueObjectifs.GetObjectifsInt;
        }

        return redObjectifs.GetObjectifsInt;
    }

    #endregion

    /// <summary>
    ///  CALL FOR HELP
    ///  => when attacked and under half hp, soldiers ask for help
    /// </summary>
    /// <param name="unit"></param>
    public void CallForHelp(GroundAI unit)
    {
        // The caller's current target becomes the target for the whole team, replacing the
        // previous one.
        if (unit.team == Team.BLUE)
        {
            blueTarget = unit.currentTarget;
            HelpList(unit.gameObject.transform.position, blueAI, blueHelp);
        }
        else
        {
            redTarget = unit.currentTarget;
            HelpList(unit.gameObject.transform.position, redAI, redHelp);
        }
    }

    private void HelpList(Vector3 unit, List<GameObject> team, List<GameObject> help)
    {
        foreach (GameObject friend in team)
        {
            // A squared distance of at most 100 means within 10 units; the caller itself, at
            // distance 0, is added as well.
            if (friend != null && Vector3.SqrMagnitude(unit - friend.transform.position) <= 100f)
            {
                help.Add(friend);
            }
        }
    }

    public GameObject GetCockpit(GameObject ship)
    {
        // The cockpit is taken to be the ship's first child.
        return ship.transform.GetChild(0).gameObject;
    }

    #region TARGET SHIP

    /// <summary>
    /// With no ship chosen (shipTarget &lt; 0), it draws random indices until one passes
    /// IsShipAvailable, and sets -1 on the fiftieth draw. A ship with SP_PlaceManager is targeted
    /// as a whole, any other through its cockpit. With a ship already chosen, it drops the ship
    /// once it is no longer available.
    /// </summary>
    private void TargetShip(GroundAI unit)
    {
        if (unit.shipTarget < 0)
        {
            int cpt = 0;
            do
            {
                unit.shipTarget = Random.Range(0, ShipEntityManager.Instance.shipList.Length);
                cpt++;

                if (cpt >= 50)
                {
                    unit.shipTarget = -1;
                    break;
                }
            }
            while (IsShipAvailable(ShipEntityManager.Instance.shipList[unit.shipTarget], unit.team) == false);

            if (unit.shipTarget >= 0 && unit.shipTarget <= ShipEntityManager.Instance.shipList.Length)
            {
                if (ShipEntityManager.Instance.shipList[unit.shipTarget].GetComponent<SP_PlaceManager>() != null)
                {
                    unit.currentTarget = ShipEntityManager.Instance.shipList[unit.shipTarget].gameObject;
                }
                else
                {
                    unit.currentTarget = GetCockpit(ShipEntityManager.Instance.shipList[unit.shipTarget].gameObject);
                }
            }
        }
        else if (unit.shipTarget >= 0 && unit.shipTarget < ShipEntityManager.Instance.shipList.Length && IsShipAvailable(ShipEntityManager.Instance.shipList[unit.shipTarget], unit.team) == false)
        {
            unit.currentTarget = null;
            unit.shipTarget = -1;
        }
    }

    /// <summary>
    /// CHECK IF THE SHIP IS TARGETABLE
    /// </summary>
    /// <returns></returns>
    private bool IsShipAvailable(SP_ShipSystem ship, Team unitTeam)
    {
        // A ship qualifies only if it is a HUNTER, belongs to the unit's team, sits at that team's
        // capitol, and has no pilot.
        if (ship.type == SP_ShipSystem.ShipType.HUNTER && ship.team == unitTeam && ship.whichCapitol == unitTeam && HavePilot(ship) == false)
        {
            return true;
        }
        return false;
    }

    #endregion

    private bool HavePilot(SP_ShipSystem ship)
    {
        // A null ship counts as unpiloted.
        if (ship != null && ship.isOccupiedByPilot == true)
            return true;
        return false;
    }

    /// <summary>
    /// Whether objectives are left for the team's soldiers to make for.
    /// </summary>
    private bool ObjectifLeft(Team team)
    {
        if (team == Team.BLUE)
        {
            if (blueObjectifs.GetObjectifsInt.Length != 0)
            {
                return true;
            }
        }
        else if (redObjectifs.GetObjectifsInt.Length != 0)
        {
            return true;
        }

        return false;
    }

    #region RESPAWN

    /// <summary>
    /// Ground unit respawn
    /// </summary>
    public IEnumerator Respawn(GameObject unit, Team team, string name, bool defense)
    {
        // The team loses a point at death, before the 5 second wait; a team other than RED or BLUE
        // is never respawned.
        ClientGameManager.instance.DecreaseTeamPoint(1, team);
        yield return new WaitForSeconds(5f);
        if (team == Team.RED)
        {
            RespawnUnit(unit, redPrefab, redAI, redSpawn, team, name, defense);
        }
        else if (team == Team.BLUE)
        {
            RespawnUnit(unit, bluePrefab, blueAI, blueSpawn, team, name, defense);
        }
    }

    /// <summary>
    /// Respawn unit ground
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="prefab"></param>
    /// <param name="team"></param>
    /// <param name="spawn"></param>
    private void RespawnUnit(GameObject unit, GameObject prefab, List<GameObject> team, List<Transform> spawn, Team color, string name, bool defense)
    {
        // Random.Range with ints excludes spawn.Count, so any spawn point can be picked; the unit
        // appears 1 unit above it, turned -180 degrees about Y.
        int index = Random.Range(0, spawn.Count);
        GameObject tmp = Instantiate(prefab, new Vector3(spawn[index].position.x, spawn[index].position.y + 1, spawn[index].position.z), Quaternion.Euler(new Vector3(0, -180, 0)));
        // Ground AI
        GroundAI tmpAI = tmp.GetComponent<GroundAI>();
        // The new unit's capitol comes from the team colour, and its name and defense mode carry
        // over from the dead unit.
        tmpAI.capitol = color;
        tmpAI.nameAI = name;
        tmpAI.defenseMode = defense;
        tmp.GetComponent<Net_AIWorldUI>().aiName = tmpAI.nameAI;
        // Network

        // Remove of the team
        team.Remove(unit);
        // Add to ally team
        team.Add(tmp);
        // The unit is fully configured before it is spawned on the network, and its net ID is read
        // only afterwards.
        NetworkServer.Spawn(tmp);

        // Reference comparison decides which team's net ID list receives the new unit.
        if (team == blueAI)
        {
            ServerGameManager.instance.blueTeamAIPlayerNetID.Add(tmp.GetComponent<NetworkIdentity>().netId);
        }
        else
        {
            ServerGameManager.instance.redTeamAIPlayerNetID.Add(tmp.GetComponent<NetworkIdentity>().netId);
        }
    }

    #endregion
}
