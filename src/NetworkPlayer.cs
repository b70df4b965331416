/*
 * Defines the networked player object that carries synced state, team, name, ping, kill and death
 * counts, and routes each change to UI and camera code through events fired from the SyncVar
 * hooks. On the server it registers itself in the custom manager's player list and samples
 * round-trip time every second. On each client it builds a scoreboard row, and on team change a
 * tab-score row, and subscribes those rows to the stat events. The locally owned instance is
 * stored in a static field that other instances use to reach the local player's UI. The local
 * player also handles keyboard input, pause, camera switching between ground, ship, turret, death
 * and end-of-match views, and kill notifications sent through command and RPC round trips.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Network component with one instance per connected player; client-side code checks isLocalPlayer
/// or goes through Local to act only for the owning machine.
/// </summary>
public class NetworkPlayer : NetworkBehaviour
{
    //Static
    private static NetworkPlayer local;
    public static NetworkPlayer Local => local;

    /// <summary>
    /// Each synced field below has a hook that forwards the new value to a matching C# event, so UI
    /// listeners never read the SyncVar directly.
    /// </summary>
    [Header("Player State")]
    [SyncVar(hook = nameof(PlayerStateChanged))]
    public PlayerState playerState = PlayerState.NONE;
    public PlayerState NetworkplayerState { get => playerState; set => playerState = value; }

    [Header("Player Information")]
    [SyncVar(hook = nameof(PlayerTeamChanged))]
    public Team playerTeam = Team.NONE;
    public Team NetworkplayerTeam { get => playerTeam; set => playerTeam = value; }

    [Header("Camera")]
    [SerializeField]
    private Camera defaultCamera;
    /// <summary>
    /// Tracks the camera last activated by ChangeCamera so the next switch knows which one to turn
    /// off.
    /// </summary>
    public Camera currentCamera;
    [SerializeField]
    private EndCameraManager endCameraManager;

    [Header("Player Controller")]
    public GroundPlayerSystem groundPlayer;
    public DeadPlayer deadPlayer;

    [Header("Player Scoreboard")]
    [SerializeField]
    private GameObject scoreboardPlayerInfoPrefab;
    private GameObject scoreboardPlayerInfoObject;
    /// <summary>
    /// Subscribed by assignment in InitScoreboard, which replaces any earlier subscribers with the
    /// scoreboard row's handler.
    /// </summary>
    public event Action< Team> OnPlayerTeamChanged;
    [SyncVar(hook = nameof(PlayerPingChanged))]
    public float playerPing = 0;
    public event Action<float> OnPlayerPingChanged;
    [SyncVar(hook = nameof(PlayerNameChanged))]
    public string playerName;
    public event Action<string> OnPlayerNameChanged;
    [SyncVar(hook = nameof(PlayerKillChanged))]
    public int playerKill = 0;
    public int NetworkplayerKill { get => playerKill; set => playerKill = value; }
    public event Action<int> OnPlayerKillChanged;
    [SyncVar(hook = nameof(PlayerDeathChanged))]
    public int playerDeath = 0;
    public event Action<int> OnPlayerDeathChanged;
    /// <summary>
    /// Cached and reused on every loop of CheckPlayerPing, so waiting does not allocate a new yield
    /// object each second.
    /// </summary>
    WaitForSeconds delayPing = new WaitForSeconds(1);

    public event Action<PlayerState,PlayerState> OnPlayerStateChanged;
    public event Action eventTabScore;

    //Death
    [Header("Death")]
    public Vector3 deathCamPosition;
    public Quaternion deathCamRotation;
    /// <summary>
    /// Set on the server through SetAttacker and replicated to clients.
    /// </summary>
    [SyncVar]
    public GameObject lastAttacker;
    public GameObject NetworklastAttacker { get => lastAttacker; set => lastAttacker = value; }
    public GameObject lastAttackerInShip;

    //UiTabScore
    [Header("UiTabScore")]
    [SerializeField]
    public UiGlobal uiGlobal;
    public GameObject uiTabScore;
    [SerializeField]
    private GameObject tabScoreInfoPrefab;
    [SerializeField]
    private GameObject refTabScoreRed;
    [SerializeField]
    private GameObject refTabScoreBlue;
    private GameObject tabScoreInfoObj;
    [SerializeField]
    private GameObject EndMatchCanvas;

    //UiFlags
    [SyncVar]
    public string lastFrag;
    public string NetworklastFrag { get => lastFrag; set => lastFrag = value; }
    /// <summary>
    /// Raised on the killer's own client with the victim name, from TargetRpcUiFrag.
    /// </summary>
    public event Action<string> eventUiPlayerKill;
    /// <summary>
    /// Raised on the local player's instance only (see LocalFragInfoAll) with killer name, victim
    /// name and killer team; OnStartLocalPlayer wires it to the global UI feed.
    /// </summary>
    public event Action<string,string,Team> eventUiPlayerFragInfo;

    //Player UI Pause Game
    [Header("UiPause")]
    [SerializeField]
    private GameObject pausePanel;
    private GameObject curPanel;
    /// <summary>
    /// Toggled by SetPauseGame; Update combines it with the pause panel's active state to decide
    /// whether Escape may toggle.
    /// </summary>
    private bool isPause=false;

    //Player Select Team
    [Header("Select Team")]
    public SelectTeam selectTeam;

    //LoadoutMenu In Game
    [Header("Loadouts")]
    [SerializeField]
    private GameObject loadoutMenuGO;

    //FpsCounter
    [Header("FpsCounter")]
    [SerializeField]
    private GameObject objFpsCount;

    //SYNCVAR's HOOK

    private void PlayerStateChanged(PlayerState _prev, PlayerState _cur)
    {
        // Fired on clients when the synced state changes; the local player's camera handler is one
        // subscriber.
        OnPlayerStateChanged?.Invoke(_prev, _cur);
    }
    private void PlayerTeamChanged(Team a, Team newPlayerTeam)
    {
        OnPlayerTeamChanged?.Invoke(newPlayerTeam);
    }
    private void PlayerPingChanged(float a, float newPlayerPing)
    {
        OnPlayerPingChanged?.Invoke(newPlayerPing);
    }
    private void PlayerNameChanged(string a,string newPlayerName)
    {
        OnPlayerNameChanged?.Invoke(newPlayerName);
    }
    private void PlayerKillChanged(int a,int newPlayerKill)
    {
        // Pushes the new count to subscribed UI rows before the notification round trips start.
        OnPlayerKillChanged?.Invoke(newPlayerKill);
        // Only an increase on the owning client triggers notifications, so other clients' copies
        // and a count that stays the same or drops do not send commands; for example 3 to 4 on the
        // owner sends both commands, 4 to 4 sends none.
        if (newPlayerKill>a && isLocalPlayer)
        {
            // Runs before the commands so the TargetRpc reply, which reads lastFrag on the client,
            // already sees the "AI" label when no victim name was set.
            CheckAIKilled();
            CmdUiFrag();
            CmdInfoFrag();
            
            
        }
    }
    //Appelée dans PlayerKillChanged.
    private void CheckAIKilled()    
    {
        // Replaces only an empty string with "AI"; any non-empty victim name is left as is.
        if (lastFrag=="")
        {
            lastFrag = "AI";
        }
    }
    private void PlayerDeathChanged(int a, int newPlayerDeath)
    {
        OnPlayerDeathChanged?.Invoke(newPlayerDeath);
    }
    [Command]
    void CmdUiFrag() 
    {
        // Server relays back to the owning client only, which raises eventUiPlayerKill there.
        TargetRpcUiFrag();
    }
    [Command]
    void CmdInfoFrag()
    {
        // Applies the same empty-name replacement on the server's copy, since the server's
        // lastFrag is what gets broadcast next.
        CheckAIKilled();
        // Broadcasts to every client the killer's synced name and the victim name held on the
        // server.
        ClientRpcFragInfoAll(playerName,lastFrag);
    }
    //Invoquer l'apparition du messsage FragInfo .
    [ClientRpc]
    void ClientRpcFragInfoAll(string _nameKiller,string _nameKilled)
    {
        // Adds this player's team, read from each receiving client's copy of the SyncVar, so the
        // feed can color by the killer's team.
        LocalFragInfoAll(_nameKiller, _nameKilled, playerTeam);
    }
    [Client]
    void LocalFragInfoAll(string _nameKiller, string _nameKilled, Team _playerTeam)
    {
        // Invokes the event on the local player's instance, not on this one, so one subscriber set
        // on each machine receives every player's kill info; it needs local to be assigned
        // already.
        local.eventUiPlayerFragInfo?.Invoke(_nameKiller, _nameKilled, _playerTeam);
    }
    [TargetRpc]
    void TargetRpcUiFrag()
    {
        // Called on the owner's client, where lastFrag is that client's synced or locally set
        // value.
        eventUiPlayerKill?.Invoke(lastFrag);
    }

    public override void OnStartServer()
    {
        // The "as" cast yields null when the active manager is not a CustomNetworkManager, so
        // registration is skipped in that case.
        if (NetworkManager.singleton as CustomNetworkManager)
        {
            (NetworkManager.singleton as CustomNetworkManager).gamePlayerList.Add(this);
        }

        // Starts every new player on the server in NONE before any team or spawn request changes
        // it.
        playerState = PlayerState.NONE;
        // Ping sampling runs only on the server, which writes the SyncVar that clients then
        // receive.
        StartCoroutine(CheckPlayerPing());
    }
    public override void OnStopServer()
    {

        // Removes the player from the game manager's synced list before it is dropped from the
        // network manager's list.
        ServerGameManager.instance.RemovePlayerSyncList(this);
        if (NetworkManager.singleton as CustomNetworkManager)
        {
            (NetworkManager.singleton as CustomNetworkManager).gamePlayerList.Remove(this);
        }
    }

    public override void OnStartClient()
    {
        // Must run before OnStartLocalPlayer, which reads local for the frag event and the
        // tab-score check.
        if (isLocalPlayer)
        {
            local = this;
        }

        // Every client creates a scoreboard row for every player, local or not.
        InitScoreboard();

        // Looks the end camera manager up by scene object name; Update uses it only when this
        // reference is not null.
        endCameraManager = GameObject.Find("@EndCamera").GetComponent<EndCameraManager>();
    }

    public override void OnStopClient()
    {
        // Teardown order: the scoreboard row clears its events first, then the tab-score row is
        // unsubscribed and destroyed if present.
        DestroyScoreboard();
        DestroyTabScore();
    }

    public override void OnStartLocalPlayer()
    {
        // Sends the locally stored profile name to the server, which writes the synced playerName
        // that every client then receives through the hook.
        CmdUpdatePlayerName(NetworkPlayerData.Instance.PlayerName);
        // Subscribed only for the local player, so camera changes follow only the owning player's
        // state.
        OnPlayerStateChanged += ChangeCameraWhenPlayerStateChange;
        local.eventUiPlayerFragInfo += uiGlobal.NewFragInformation;
        // Fires once by hand with the current state so the camera matches a state that was already
        // synced before this handler was attached.
        OnPlayerStateChanged?.Invoke(PlayerState.NONE,playerState);
        // Passes the local player to the game manager's tab-score check.
        ServerGameManager.instance.CheckTabScore(local);

        // The loadout menu opens as soon as the local player starts.
        loadoutMenuGO.GetComponent<LoadoutInGameMenu>().OpenMenu(null);
    }


    [Client]
    void OpenCloseTabScore()
    {
        // Tab shows the tab-score panel while held, and the release frame hides it again.
        if (Keyboard.current.tabKey.wasPressedThisFrame)
        {
            uiTabScore.SetActive(true);
        }
        if (Keyboard.current.tabKey.wasReleasedThisFrame)
        {
            uiTabScore.SetActive(false);
        }
    }

    [Client]
    void CreateTabScore(Transform _parent)
    {
        
        // Keeps one tab-score row per player: an existing row is unsubscribed and destroyed before
        // the new one is made, for example on a team switch.
        if (tabScoreInfoObj!=null)
        {
            DestroyTabScore();
        }
    
        
        tabScoreInfoObj = Instantiate(tabScoreInfoPrefab, _parent);
        ScoreboardPlayerInfo _scoreInfo = tabScoreInfoObj.GetComponent<ScoreboardPlayerInfo>();
        // Adds the row's handlers alongside the scoreboard handlers that are already subscribed,
        // so one stat change updates both rows.
        OnPlayerNameChanged += _scoreInfo.OnPlayerNameChanged;
        OnPlayerKillChanged += _scoreInfo.OnPlayerKillChanged;
        OnPlayerDeathChanged += _scoreInfo.OnPlayerDeathChanged;
        OnPlayerPingChanged += _scoreInfo.OnPlayerPingChanged;

        // Pushes current values to all subscribers at once so the new row starts filled; the
        // scoreboard row receives the same values again.
        OnPlayerNameChanged.Invoke(playerName);
        OnPlayerKillChanged.Invoke(playerKill);
        OnPlayerDeathChanged.Invoke(playerDeath);
        OnPlayerPingChanged.Invoke(playerPing);


    }

    [Client]
    void InitTabScore(Team newTeam)
    {
        // NONE builds no row, so a player without a team has no tab-score entry.
        switch (newTeam)
        {
            case Team.NONE:
                break;
            case Team.BLUE:
                // Uses the local player's team containers, so each player's row is placed in the
                // UI owned by this machine.
                CreateTabScore(local.refTabScoreBlue.transform);
                break;
            case Team.RED:
                CreateTabScore(local.refTabScoreRed.transform);
                break;
            default:
                break;
        }
       
    }

    public void CheckTabScoreOfOtherPlayer(Team newTeam)
    {
        // Same team-to-container mapping as InitTabScore, public and without the client attribute.
        switch (newTeam)
        {
            case Team.NONE:
                break;
            case Team.BLUE:
                CreateTabScore(local.refTabScoreBlue.transform);
                break;
            case Team.RED:
                CreateTabScore(local.refTabScoreRed.transform);
                break;
            default:
                break;
        }

    }

    [ClientRpc]

    void RpcInitTabScore(Team newTeam)
    {
        // Runs on every client's copy of this player after a team change, so each machine rebuilds
        // this player's tab-score row.
        InitTabScore(newTeam);
    }


    void InitScoreboard()
    {
        // Parent comes from the team preview object for the current team, which may still be NONE
        // at client start.
        scoreboardPlayerInfoObject = Instantiate(scoreboardPlayerInfoPrefab, SelectTeamPreview.instance.GetTeamPreviewObject(playerTeam).transform);
        ScoreboardPlayerInfo _scoreInfo = scoreboardPlayerInfoObject.GetComponent<ScoreboardPlayerInfo>();
        // Plain assignment, not +=, so this replaces every handler already on these events.
        OnPlayerTeamChanged = _scoreInfo.OnPlayerTeamChanged;
        OnPlayerPingChanged = _scoreInfo.OnPlayerPingChanged;
        OnPlayerNameChanged = _scoreInfo.OnPlayerNameChanged;
        OnPlayerKillChanged = _scoreInfo.OnPlayerKillChanged;
        OnPlayerDeathChanged = _scoreInfo.OnPlayerDeathChanged;

        // Pushes the values already synced at spawn so the row starts filled rather than waiting
        // for the next change.
        OnPlayerTeamChanged.Invoke(playerTeam);
        OnPlayerPingChanged.Invoke(playerPing);
        OnPlayerNameChanged.Invoke(playerName);
        OnPlayerKillChanged.Invoke(playerKill);
        OnPlayerDeathChanged.Invoke(playerDeath);

    }
    void DestroyTabScore()
    {
        // Nothing to do when no tab-score row exists, for example a player who never joined a
        // team.
        if (tabScoreInfoObj==null)
        {
            return;
        }
      
        ScoreboardPlayerInfo _scoreInfo = tabScoreInfoObj.GetComponent<ScoreboardPlayerInfo>();
        // Removes only this row's handlers, leaving the scoreboard row's subscriptions in place.
        OnPlayerNameChanged -= _scoreInfo.OnPlayerNameChanged;
        OnPlayerKillChanged -= _scoreInfo.OnPlayerKillChanged;
        OnPlayerDeathChanged -= _scoreInfo.OnPlayerDeathChanged;
        OnPlayerPingChanged -= _scoreInfo.OnPlayerPingChanged;

        Destroy(tabScoreInfoObj);
    }
    void DestroyScoreboard()
    {
        // Drops every subscriber to these four events, including any still attached by a tab-score
        // row.
        OnPlayerPingChanged = null;
        OnPlayerNameChanged = null;
        OnPlayerKillChanged = null;
        OnPlayerDeathChanged = null;

        Destroy(scoreboardPlayerInfoObject);
    }

    public void OpenPanel(GameObject panel)
    {
        // Keeps a single open panel by hiding the previous one before showing the new one.
        if (curPanel!=null)
        {
            curPanel.SetActive(false);
        }
        panel.SetActive(true);
        curPanel = panel;
    }
    public void ClosePanel()
    {
        // Hides only the last panel opened through OpenPanel; curPanel is not reset afterwards.
        curPanel.SetActive(false);
    }

    public void SetInputInGame(bool _isEnable)
    {
        // With no ground player nothing changes, including the cursor state.
        if (groundPlayer==null)
        {
            return;
        }
        // Cursor is visible exactly when game input is off.
        Cursor.visible = !_isEnable;
        if (!_isEnable)
        {  
            // Disabling confines the cursor and then releases ground, ship or turret control.
            Cursor.lockState = CursorLockMode.Confined;
            groundPlayer.DisableInput();
            SetShipControl(_isEnable);
        }
        else
        {  
            // Enabling restores ship or turret control before locking the cursor and enabling
            // ground input.
            SetShipControl(_isEnable);
            Cursor.lockState = CursorLockMode.Locked;
            groundPlayer.EnableInput();
        }
    }

    void SetShipControl(bool _b)
    {
        // Picks the controller from the seat the ground player currently holds; NOTHING affects no
        // vehicle.
        switch (groundPlayer.GetComponent<PlayerInteractShip>().currentSlot)
        {
            case PlayerInteractShip.TypeSlot.NOTHING:
                break;
            // Pilot and passenger seats both drive the ship's controller; only the gunner seat
            // uses the turret controller.
            case PlayerInteractShip.TypeSlot.PILOT:
                groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentShip.GetComponent<SP_ShipSystem>().SetController(_b);
                break;
            case PlayerInteractShip.TypeSlot.GUNNER:
                groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentTurret.GetComponent<TT_TurretSystem>().SetController(_b);
                break;
            case PlayerInteractShip.TypeSlot.PLACE:
                groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentShip.GetComponent<SP_ShipSystem>().SetController(_b);
                break;
            default:
                break;
        }
    }

    public void QuitGame()
    {
        // A host, running both server and client, stops both; a client-only connection stops its
        // client; when neither applies nothing happens.
        if (NetworkServer.active && NetworkClient.isConnected)
        {
            NetworkManager.singleton.StopHost();
        }
        else if (NetworkClient.isConnected)
        {
            NetworkManager.singleton.StopClient();
        }
    }

    public void SetPauseGame()
    {
        // Toggles first, then passes the inverse flag as the input state: paused disables input
        // and shows the pause panel, unpaused closes the current panel and restores input.
        isPause = !isPause;
        if (!isPause)
        {
            ClosePanel();
            SetInputInGame(!isPause);
        }
        else
        {
            OpenPanel(pausePanel);
            SetInputInGame(!isPause);
        }
    }

    IEnumerator CheckPlayerPing()
    {
        // Loops while the component is active and enabled and exits once it is disabled.
        while (isActiveAndEnabled)
        {
            yield return delayPing;
            // NetworkTime.rtt is a double in seconds; it is narrowed to float and stored in the
            // SyncVar, which drives the ping hook on clients.
            playerPing = (float)NetworkTime.rtt;
        }
    }

    #region CLIENT TO SERVER  

    [Command]
    void CmdUpdatePlayerName( string newPlayerName)
    {
        playerName = newPlayerName;
    }

    /// <summary>
    /// Envoie une requette au server pour changer l'équipe auquel appartient le joueur.
    /// </summary>
    /// <param name="newTeam">Nouvelle équipe du joueur</param>
    public void JoinTeam(Team newTeam)
    {
        // Sends the request; the team value itself is changed on the server by the game manager.
        CmdChangeTeam(newTeam);
    }

    [Command]
    void CmdChangeTeam(Team newTeam)
    {
        // Team change is applied on the server first, then every client is told to rebuild this
        // player's tab-score row for the new team.
        ServerGameManager.instance.ChangePlayerTeam(this, newTeam);
        RpcInitTabScore(newTeam);
    }

    #endregion

    #region In Game Changing State

    ///<summary>
    /// Envoie une requette au server pour faire spawn le joueur à terre
    /// </summary>
    [Client]
    public void SpawnGroundPlayer()
    {
        {
            // The spawn is carried out on the server by the game manager.
            CmdSpawnGroundPlayer();
        }
    }
    [Command]
    void CmdSpawnGroundPlayer()
    {
        ServerGameManager.instance.SpawnGroundPlayer(this);
    }

    [Client]
    void KillPlayer()
    {
        CmdKillPlayer();
    }
    [Command]
    void CmdKillPlayer()
    {
        // The kill is resolved on the server by the game manager for this player.
        ServerGameManager.instance.KillPlayer(this);
    }

    #endregion

    #region Camera Switch

    [Client]
    void ChangeCamera(Camera _cam)
    {
        // A null camera leaves the current view unchanged.
        if (_cam==null)
        {
            return;
        }
        // Turns off the tracked camera; if none has been tracked yet, it turns off whichever
        // camera is Camera.main so two views are not left enabled.
        if (currentCamera != null)
        {
            currentCamera.gameObject.SetActive(false);
        }
        else if (Camera.main!=null)
        {
            Camera.main.gameObject.SetActive(false);
        }

        _cam.gameObject.SetActive(true);
        currentCamera = _cam;
    }

    [Client]
    void ChangeCameraWhenPlayerStateChange(PlayerState _prev,PlayerState _cur)
    {
        // Maps the new state to its camera; in SHIP the seat decides which camera is used.
        switch (_cur)
        {
            case PlayerState.NONE:
                ChangeCamera(defaultCamera);
                break;
            case PlayerState.GROUND:
                ChangeCamera(groundPlayer.fpsCamera);
                break;
            case PlayerState.SHIP:
                if (groundPlayer.GetComponent<PlayerInteractShip>().currentSlot== PlayerInteractShip.TypeSlot.PILOT)
                {
                    // A pilot in free look keeps the current camera, so entering the ship then
                    // makes no switch.
                    if (!groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentShip.GetComponent<SP_ShipSystem>().isFreeLook)
                    {
                        ChangeCamera(groundPlayer.GetComponent<PlayerInteractShip>().
                    NetworkcurrentShip.GetComponent<SP_ShipSystem>() .camBrain.GetComponent<Camera>());
                    }
                }
                else if (groundPlayer.GetComponent<PlayerInteractShip>().currentSlot == PlayerInteractShip.TypeSlot.GUNNER)
                {
                    ChangeCamera(groundPlayer.GetComponent<PlayerInteractShip>().
                    NetworkcurrentTurret.GetComponent<TT_TurretSystem>().tpsCamera.GetComponent<Camera>());
                }
                else if (groundPlayer.GetComponent<PlayerInteractShip>().currentSlot == PlayerInteractShip.TypeSlot.PLACE)
                {
                    ChangeCamera(groundPlayer.GetComponent<PlayerInteractShip>().
                    NetworkcurrentShip.GetComponent<SP_ShipSystem>().tpsCamera.GetComponent<Camera>());
                }
                break;
            case PlayerState.DEAD:
                ChangeCamera(deadPlayer.deadCam);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Switch entre les deux camera de la ou le joueur est dans le même vaisseau
    /// </summary>
    [Client]
    void SwitchCameraView()
    {
        // Only acts in SHIP state; other states ignore the camera key.
        if (playerState == PlayerState.SHIP)
        {
            if (groundPlayer.GetComponent<PlayerInteractShip>().currentSlot == PlayerInteractShip.TypeSlot.PILOT)
            {
                // The pilot view swaps the ship's two camera GameObjects directly instead of going
                // through ChangeCamera, so currentCamera is not updated by this branch; free look
                // blocks the swap in either direction.
                if (groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentShip.GetComponent<SP_ShipSystem>().tpsCamera.activeSelf)
                {
                    if (!groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentShip.GetComponent<SP_ShipSystem>().isFreeLook)
                    {
                        groundPlayer.GetComponent<PlayerInteractShip>().
                NetworkcurrentShip.GetComponent<SP_ShipSystem>().fpsCamera.SetActive(true);
                        groundPlayer.GetComponent<PlayerInteractShip>().
                NetworkcurrentShip.GetComponent<SP_ShipSystem>().tpsCamera.SetActive(false);
                    }
                }
                else
                {
                    if (!groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentShip.GetComponent<SP_ShipSystem>().isFreeLook)
                    {
                        groundPlayer.GetComponent<PlayerInteractShip>().
                NetworkcurrentShip.GetComponent<SP_ShipSystem>().fpsCamera.SetActive(false);
                        groundPlayer.GetComponent<PlayerInteractShip>().
                NetworkcurrentShip.GetComponent<SP_ShipSystem>().tpsCamera.SetActive(true);
                    }
                }
            }
            else if (groundPlayer.GetComponent<PlayerInteractShip>().currentSlot == PlayerInteractShip.TypeSlot.GUNNER)
            {

                // Gunner view is toggled by checking whether the turret's third-person camera is
                // currently Camera.main, then switched through ChangeCamera so currentCamera stays
                // in sync.
                if (groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentTurret.GetComponent<TT_TurretSystem>().tpsCamera.GetComponent<Camera>() == Camera.main)
                {
                    ChangeCamera(groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentTurret.GetComponent<TT_TurretSystem>().fpsCamera.GetComponent<Camera>());
                }
                else
                {
                    ChangeCamera(groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentTurret.GetComponent<TT_TurretSystem>().tpsCamera.GetComponent<Camera>());
                }
            }
        }

    }

    #endregion

    #region Player State Changing

    [Client]
    public void ChangePlayerState(PlayerState _state)
    {
        // The client only requests the change; the server writes the SyncVar and its hook raises
        // the state event on the clients.
        CmdChangePlayerState(_state);
    }
    [Command]
    void CmdChangePlayerState(PlayerState _state)
    {
        playerState = _state;
    }

    #endregion

    #region Gameplay

    
    /// <summary>
    /// sélectionne l'attaquant pour qu'il puisse accrediter un frag a la mort du personnage
    /// </summary>
    /// <param name="_go">Gameobject de l'attaquant</param>
    [Server]
    public void SetAttacker(GameObject _go)
    {
        // Runs on the server only; the value reaches clients through the SyncVar.
        lastAttacker = _go;
    }

    [ClientRpc]

    public void RpcEndOfMatchScreen(Team _winningTeam)
    {
        // Each client runs the end screen on its copy of this player; the screen itself is shown
        // through local.
        ShowEndOfMatchScreen( _winningTeam);
    }

    IEnumerator OpenTabScore()
    {
        // The tab-score panel appears on the local player's UI six seconds after the end screen
        // starts.
        yield return new WaitForSeconds(6);
        local.uiTabScore.SetActive(true);
    }

    [Client]
    void ShowEndOfMatchScreen(Team _winningTeam)
    {
        // Disables input first so the cursor is freed and ground, ship or turret control stops
        // before the end UI shows.
        SetInputInGame(false);
        StartCoroutine(OpenTabScore());
        local.EndMatchCanvas.SetActive(true);
        // NONE leaves the end-match text as it already was.
        switch (_winningTeam)
        {
            case Team.NONE:
                break;
            case Team.BLUE:
                SetColorEndMatchTxt("Blue squad", Color.blue);
                break;
            case Team.RED:
                SetColorEndMatchTxt("Red squad", Color.red);
                break;
            default:
                break;
        }

    }

    [Client]
    void SetColorEndMatchTxt(string _txt, Color _col)
    {
        // Expects a TextMeshPro text component on the local player's end-match canvas object; for
        // example BLUE gives "Blue squad Win" in blue.
        local.EndMatchCanvas.GetComponent<TMPro.TextMeshProUGUI>().text = _txt + " Win";
        local.EndMatchCanvas.GetComponent<TMPro.TextMeshProUGUI>().color = _col;
    }

    #endregion

    #region -----FOR TEST-----
    void Update()
    {
        // Non-local copies do nothing per frame; all input and end-of-match handling belongs to
        // the owner.
        if (!isLocalPlayer)
        {
        }
        else
        {
            // While the game has ended, initialization is requested every frame until the end
            // camera manager reports it is ready.
            if (ClientGameManager.instance.gameEnd && endCameraManager != null)
            {
                endCameraManager.Initilize(ClientGameManager.instance.winningTeam);
                // Once ready, this block runs every frame afterwards: it keeps the ground, ship
                // and turret UI and cameras off and sets the winning team's end camera again.
                if (endCameraManager.isInit)
                {
                    if (groundPlayer != null)
                    {
                        groundPlayer.localUI.SetActive(false);

                        if ((groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentShip != null))
                        {
                            groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentShip.GetComponent<SP_ShipSystem>().tpsCamera.SetActive(false);
                            groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentShip.GetComponent<SP_ShipSystem>().fpsCamera.SetActive(false);
                            groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentShip.GetComponent<SP_ShipSystem>().localUi.SetActive(false);
                            groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentShip.GetComponent<SP_ShipSystem>().localUiTps.SetActive(false);
                        }
                        if ((groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentTurret != null))
                        {
                            groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentTurret.GetComponent<TT_TurretSystem>().tpsCamera.SetActive(false);
                            groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentTurret.GetComponent<TT_TurretSystem>().fpsCamera.SetActive(false);
                            groundPlayer.GetComponent<PlayerInteractShip>().NetworkcurrentTurret.GetComponent<TT_TurretSystem>().localUi.SetActive(false);
                        }
                    }
                    ChangeCamera(endCameraManager.SetCamera(ClientGameManager.instance.winningTeam));
                }
            }

            //Pause de la partie
            if (Input.GetKeyDown(KeyCode.Escape) && playerTeam != Team.NONE)
            {
                // Escape toggles pause when not paused, or when paused with the pause panel itself
                // showing, so another open panel blocks unpausing this way.
                if (!isPause || (isPause && pausePanel.activeSelf))
                {
                    SetPauseGame();
                }
            }

            //Rejoindre Bleu
            if (Input.GetKeyDown(KeyCode.F1) && groundPlayer != null)
            {
                JoinTeam(Team.BLUE);
                
            }

            //Rejoindre Red
            if (Input.GetKeyDown(KeyCode.F2) && groundPlayer != null)
            {
                JoinTeam(Team.RED);
            }
            
            //mode GodMode
            if (Input.GetKeyDown(KeyCode.F5) )
            {
                groundPlayer.SetGodMode(true);
            }

            if (Input.GetKeyDown(KeyCode.F6))
            {
                groundPlayer.SetGodMode(false);
            }

            // C swaps between the seat's two camera views, only in SHIP state (see
            // SwitchCameraView).
            if (Input.GetKeyDown(KeyCode.C))
            {
                SwitchCameraView();
            }

            if (Input.GetKeyDown(KeyCode.AltGr))
            {
                // Flips the FPS counter based on its current hierarchy visibility.
                objFpsCount.SetActive(!objFpsCount.activeInHierarchy);
            }
            if (Input.GetKeyDown(KeyCode.RightControl))
            {
                groundPlayer.localUI.SetActive(!groundPlayer.localUI.activeInHierarchy);
            }
            // Polled every frame so a press and a release each apply in the frame they happen.
            OpenCloseTabScore();
        }
    }

    #endregion
}

