using System;
using System.Collections.Generic;
using UnityEngine;
using Mirror;

/// <summary>
/// Server-side record of team members, live ground avatars and spawn points. The NetID SyncLists
/// copy ground-player ids to clients.
/// </summary>
public class ServerGameManager : NetworkBehaviour
{
    /// <summary>
    /// List of Players that are in the Blue Team
    /// </summary>
    public List<NetworkPlayer> blueTeamPlayerList = new List<NetworkPlayer>();
    /// <summary>
    /// List of Players that are in the Red Team
    /// </summary>
    public List<NetworkPlayer> redTeamPlayerList = new List<NetworkPlayer>();

    /// <summary>
    /// List of GroundPlayer Object that are Active in the Blue Team
    /// </summary>
    public List<GameObject> blueTeamGroundPlayer = new List<GameObject>();
    /// <summary>
    /// List of GroundPlayer Object that are Active in the Red Team
    /// </summary>
    public List<GameObject> redTeamGroundPlayer = new List<GameObject>();
    /// <summary>
    /// List of GroundPlayer Object NetID that are Active in the Blue Team
    /// </summary>
    public readonly SyncList<uint> blueTeamGroundPlayerNetID = new SyncList<uint>();
    /// <summary>
    /// List of GroundPlayer Object NetID that are Active in the Red Team
    /// </summary>
    public readonly SyncList<uint> redTeamGroundPlayerNetID = new SyncList<uint>();

    /// <summary>
    /// List of AI Player NetID in the Blue Team
    /// </summary>
    public readonly SyncList<uint> blueTeamAIPlayerNetID = new SyncList<uint>();
    /// <summary>
    /// List of AI Player NetID in the Red Team
    /// </summary>
    public readonly SyncList<uint> redTeamAIPlayerNetID = new SyncList<uint>();

    [SerializeField] private GroundPlayerSystem groundPlayerBluePrefab;
    [SerializeField] private GroundPlayerSystem groundPlayerRedPrefab;
    [SerializeField] private DeadPlayer deadPlayerPrefab;

    /// <summary>
    /// The spawn lists are static so SpawnPoint can register in Awake, even before this manager
    /// exists.
    /// </summary>
    public static List<SpawnPoint> blueTeamSpawnList = new List<SpawnPoint>();
    public static List<SpawnPoint> redTeamSpawnList = new List<SpawnPoint>();

    public static ServerGameManager instance { get; private set; }

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Method to Invoke when a player Spawn in the game, It Spawn the GroundPlayer Object
    /// </summary>
    public void SpawnGroundPlayer(NetworkPlayer _networkPlayer)
    {
        // An existing ground avatar is destroyed first, so a player never has two.
        if (_networkPlayer == null) return;

        if (_networkPlayer.groundPlayer != null)
        {
            DestroyGroundPlayer(_networkPlayer);
        }

        GroundPlayerSystem _player = null;

        //determine The selected prefab in function of the team
        if (_networkPlayer.playerTeam == Team.BLUE)
        {
            _player = Instantiate(groundPlayerBluePrefab);
        } else if (_networkPlayer.playerTeam == Team.RED)
        {
            // With Team.NONE no prefab is made and _player stays null, so the lines below throw.
            _player = Instantiate(groundPlayerRedPrefab);
        }

        //Determine the tranform position of the Ground Player
        Transform _randomSpawn = GetRandomSpawnPoint(_networkPlayer.playerTeam);
        // When the team has no spawn points the avatar stays at the prefab's position.
        if (_randomSpawn != null)
        {
            _player.gameObject.transform.position = _randomSpawn.position;
        }

        //Initialize the GroundPlayer
        _player.networkPlayerGO = _networkPlayer.gameObject;
        _player.groundPlayerTeam = _networkPlayer.playerTeam;

        //Spawn the GroundPlayer on the Server
        NetworkServer.Spawn(_player.gameObject, _networkPlayer.gameObject);

        //Set it in a team list
        AddGroundPlayerInTeam(_player.gameObject, _networkPlayer.playerTeam);
    }
    /// <summary>
    /// Method to Invok when a player Destroy his GroundPlayer
    /// </summary>
    public void DestroyGroundPlayer(NetworkPlayer _networkPlayer)
    {
        if (_networkPlayer == null) return;
        if (_networkPlayer.groundPlayer == null) return;

        WeaponController _wc = _networkPlayer.groundPlayer.GetComponent<WeaponController>();
        // The weapon is dropped where the avatar stands before the avatar is destroyed, so it
        // stays in the world.
        _wc.DropGun(_wc.transform.position);


        // The avatar is removed from the team lists before destroy, while its NetworkIdentity
        // netId can still be read.
        RemoveGroundPlayerInTeam(_networkPlayer.groundPlayer.gameObject);
        NetworkServer.Destroy(_networkPlayer.groundPlayer.gameObject);
    }

    public void SpawnDeadPlayer(NetworkPlayer _networkPlayer)
    {
        if (_networkPlayer == null) return;

        if (_networkPlayer.deadPlayer != null)
        {
            DestroyDeadPlayer(_networkPlayer);
        }

        DeadPlayer _player = Instantiate(deadPlayerPrefab);

        _player.networkPlayerGO = _networkPlayer.gameObject;
        // Only deadPlayer is set here; groundPlayer is never set in this class.
        _networkPlayer.deadPlayer = _player;

        NetworkServer.Spawn(_player.gameObject, _networkPlayer.gameObject);
    }

    public void DestroyDeadPlayer(NetworkPlayer _networkPlayer)
    {
        if (_networkPlayer == null) return;
        if (_networkPlayer.deadPlayer == null) return;

        NetworkServer.Destroy(_networkPlayer.deadPlayer.gameObject);
    }

    /// <summary>
    /// Kill the local GroundPlayer
    /// </summary>
    public void KillPlayer(NetworkPlayer _networkPlayer)
    {
        if (_networkPlayer == null) return;

        // Order matters. The avatar is removed and the corpse spawned before the point drop, which
        // may start the end of the match.
        DestroyGroundPlayer(_networkPlayer);
        SpawnDeadPlayer(_networkPlayer);

        ClientGameManager.instance.DecreaseTeamPoint(ref _networkPlayer);
    }
    /// <summary>
    /// Set posistion of the player at the spawn point
    /// Set the ressources to the player default value
    /// </summary>
    public void RespawnPlayer(NetworkPlayer _networkPlayer)
    {
        if (_networkPlayer == null) return;

        DestroyDeadPlayer(_networkPlayer);
        SpawnGroundPlayer(_networkPlayer);
    }


    /// <summary>
    /// Add a spawn point to the corresponding team
    /// </summary>
    public static void AddSpawnPoint(SpawnPoint _sp)
    {
        if (_sp.team == Team.BLUE) blueTeamSpawnList.Add(_sp);
        else if(_sp.team == Team.RED) redTeamSpawnList.Add(_sp);
    }

    /// <summary>
    /// Remove a spawn point from the list
    /// </summary>
    public static void RemoveSpawnPoint(SpawnPoint _sp)
    {
        if (_sp.team == Team.BLUE) blueTeamSpawnList.Remove(_sp);
        else if (_sp.team == Team.RED) redTeamSpawnList.Remove(_sp);
    }

    /// <summary>
    /// Get The transform of a random SpawnPoint
    /// </summary>
    /// <returns> 
    /// Return the selected SpawnPoint if any is found
    ///Return Null if not found
    /// </returns>
    public static Transform GetRandomSpawnPoint(Team _team)
    {
        // Random.Range with int arguments excludes the max, so with Count 3 the index is 0, 1 or
        // 2.
        if (_team == Team.BLUE && blueTeamSpawnList.Count > 0)
        {
            return blueTeamSpawnList[UnityEngine.Random.Range(0, blueTeamSpawnList.Count)].transform;
        }
        else if (_team == Team.RED && redTeamSpawnList.Count > 0)
        {
            return redTeamSpawnList[UnityEngine.Random.Range(0, redTeamSpawnList.Count)].transform;
        }

        return null;
    }

    /// <summary>
    /// change the network team of player and set the logic to update
    /// </summary>
    public void ChangePlayerTeam(NetworkPlayer _networkPlayer, Team _team)
    {
        // Setting the same team again does nothing, so no avatar is respawned.
        if (_networkPlayer.playerTeam == _team) return;

        _networkPlayer.NetworkplayerTeam = _team;
        AddPlayerInTeam(_networkPlayer);
        SpawnGroundPlayer(_networkPlayer);
        // Player state is reset after the new avatar spawns.
        _networkPlayer.NetworkplayerState = PlayerState.NONE;
    }

    /// <summary>
    /// Add a player to the corresponding team list
    /// </summary>
    private void AddPlayerInTeam(NetworkPlayer _networkPlayer)
    {
        // A player is taken out of the other team's list before being added to this one, so no
        // player is in both lists.
        if (_networkPlayer.playerTeam == Team.BLUE)
        {
            if (redTeamPlayerList.Contains(_networkPlayer))
            {
                redTeamPlayerList.Remove(_networkPlayer);
            }

            if (!blueTeamPlayerList.Contains(_networkPlayer))
            {
                blueTeamPlayerList.Add(_networkPlayer);
            }
        }
        else if (_networkPlayer.playerTeam == Team.RED)
        {
            if (blueTeamPlayerList.Contains(_networkPlayer))
            {
                blueTeamPlayerList.Remove(_networkPlayer);
            }

            if (!redTeamPlayerList.Contains(_networkPlayer))
            {
                redTeamPlayerList.Add(_networkPlayer);
            }
        }
    }
    private void AddGroundPlayerInTeam(GameObject _groundPlayer, Team _team)
    {
        if (_team == Team.BLUE)
        {
            if (!blueTeamGroundPlayer.Contains(_groundPlayer))
            {
                blueTeamGroundPlayer.Add(_groundPlayer);
            }
            // The Contains check keeps the synced id list free of duplicates.
            if (!blueTeamGroundPlayerNetID.Contains(_groundPlayer.GetComponent<NetworkIdentity>().netId))
            {
                blueTeamGroundPlayerNetID.Add(_groundPlayer.GetComponent<NetworkIdentity>().netId);
            }
        }
        else if (_team == Team.RED)
        {
            if (!redTeamGroundPlayer.Contains(_groundPlayer))
            {
                redTeamGroundPlayer.Add(_groundPlayer);
            }
            if (!redTeamGroundPlayerNetID.Contains(_groundPlayer.GetComponent<NetworkIdentity>().netId))
            {
                redTeamGroundPlayerNetID.Add(_groundPlayer.GetComponent<NetworkIdentity>().netId);
            }
        }
    }


    /// <summary>
    /// Remove a player to the corresponding team list
    /// </summary>
    private void RemoveGroundPlayerInTeam(GameObject _groundPlayer)
    {
        // The avatar is looked up in both lists because the team is not passed in.
        if (blueTeamGroundPlayer.Contains(_groundPlayer))
        {
            blueTeamGroundPlayer.Remove(_groundPlayer);
            blueTeamGroundPlayerNetID.Remove(_groundPlayer.GetComponent<NetworkIdentity>().netId);
        }
        else if (redTeamGroundPlayer.Contains(_groundPlayer))
        {
            redTeamGroundPlayer.Remove(_groundPlayer);
            redTeamGroundPlayerNetID.Remove(_groundPlayer.GetComponent<NetworkIdentity>().netId);
        }
    }

    public void RemovePlayerSyncList(NetworkPlayer _np)
    {
        // The id of the player's live avatar; with none (dead, or no team yet) nothing is removed.
        uint _netID = _np.groundPlayer != null ? _np.groundPlayer.netId : 0;
        switch (_np.playerTeam)
        {
            case Team.BLUE: blueTeamGroundPlayerNetID.Remove(_netID);break;
            case Team.RED: redTeamGroundPlayerNetID.Remove(_netID);break;
        }
    }

    public void PlayerEnterShip(NetworkPlayer _networkPlayer)
    {
        _networkPlayer.NetworkplayerState = PlayerState.SHIP;
    }
    public void PlayerLeaveShip(NetworkPlayer _networkPlayer)
    {
        _networkPlayer.NetworkplayerState = PlayerState.GROUND;
    }

    /// <summary>
    /// Used to add the score of GroundPlayers in the team to the scoreboard at the Tab event
    /// </summary>
    public void CheckTabScore(NetworkPlayer _np)
    {
        // The call is made once per synced avatar id, e.g. 3 blue ids give 3 calls for BLUE, and
        // no index is passed.
        for (int i = 0; i < blueTeamGroundPlayerNetID.Count; i++)
        {
            _np.CheckTabScoreOfOtherPlayer(Team.BLUE);
        }
        for (int i = 0; i < redTeamGroundPlayerNetID.Count; i++)
        {            
            _np.CheckTabScoreOfOtherPlayer(Team.RED);
        }
    }
}
