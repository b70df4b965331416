// Shared match builders: the network manager with its lobby and game player prefabs, the Lobby and Game scenes
// (built on sceneLoaded, as Unity loads them), the ground-player prefabs, hosting into a match, a second player.
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static World;

/// <summary>
/// Builders share state through the static fields below: Manager fills the prefab fields, and the
/// sceneLoaded handler added by FirstScene fills the scene fields each time a Lobby or Game scene
/// loads. Launch needs FirstScene to run first, and Enter and SecondPlayer need a launched match.
/// </summary>
public static class Match
{
    // The manager, the prefabs and the objects of the last Lobby and Game scenes built.
    public static CustomNetworkManager manager;
    /// <summary>
    /// Set by BuildLobbyScene; Launch calls its Launch.
    /// </summary>
    public static LobbyMenu lobby;
    /// <summary>
    /// server, client, selectTeam and endCamera are replaced each time BuildGameScene runs.
    /// </summary>
    public static ServerGameManager server;
    public static ClientGameManager client;
    public static SelectTeam selectTeam;
    public static EndCameraManager endCamera;
    /// <summary>
    /// Read by BuildGameScene for the ServerGameManager, so Manager must have run before the Game
    /// scene loads.
    /// </summary>
    public static GroundPlayerSystem bluePrefab, redPrefab;
    public static DeadPlayer deadPrefab;
    /// <summary>
    /// SecondPlayer instantiates this prefab.
    /// </summary>
    public static NetworkPlayer gamePlayerPrefab;
    /// <summary>maxTeamPoint of the next Game scene's ClientGameManager.</summary>
    public static int maxTeamPoint = 3;

    static T Text<T>(GameObject parent, string name) where T : TMP_Text => Part<T>(parent, name);
    /// <summary>
    /// A child built with false, used for the panels and screens the game turns on itself.
    /// </summary>
    static GameObject Off(GameObject parent, string name) => World.Obj(name, parent, false);
    /// <summary>A player-view camera: tagged MainCamera, off until the game switches to it.</summary>
    static Camera Cam(GameObject parent, string name)
    {
        Camera cam = Part<Camera>(parent, name);
        // Camera.main only looks at enabled cameras tagged MainCamera, so this one is not found
        // until the game activates it.
        cam.tag = "MainCamera";
        cam.gameObject.SetActive(false);
        return cam;
    }
    static GameObject Root(string name, params System.Type[] types)
    {
        // Components are added in the order given, after whatever the prefab from Arsenal.Prefab
        // already holds.
        GameObject go = Arsenal.Prefab(name);
        foreach (System.Type t in types) go.AddComponent(t);
        return go;
    }
    static T With<T>(GameObject go, params (string field, object value)[] fields) where T : Component
    {
        // Reuses a component of T already on the object, else adds one, then sets the named
        // fields; GroundPrefab relies on this to configure the components Root added.
        T c = go.GetComponent<T>() ?? go.AddComponent<T>();
        foreach (var (field, value) in fields) World.Set(c, field, value);
        return c;
    }

    /// <summary>The first scene: GunHandler (gun models with a LocalGun), LoadoutHandler and the CustomNetworkManager; scenes are built as they load.</summary>
    public static CustomNetworkManager FirstScene()
    {
        // Resets the match point value so one left by an earlier Launch does not carry over.
        maxTeamPoint = 3;
        GunHandler guns = Arsenal.Handler();
        // Both the third-person model and the FPS model of each gun get a LocalGun with its own
        // shoot point, sight point and SoundManager.
        foreach (GunData data in guns.gunList)
            foreach (GameObject model in new[] { data.model, data.modelFPS })
                With<LocalGun>(model, ("shootPoint", World.Obj("ShootPoint", model).transform), ("sightPoint", World.Obj("SightPoint", model).transform), ("sounds", model.AddComponent<SoundManager>()));
        // Loadouts are built after the gun models are prepared.
        Arsenal.Loadouts();
        // The handler builds scene objects whenever Unity reports a scene named Lobby or Game and
        // ignores other names; each FirstScene call adds one more handler, and none is removed
        // here.
        SceneManager.sceneLoaded += (scene, mode) =>
        {
            if (scene.name == "Lobby") BuildLobbyScene();
            else if (scene.name == "Game") BuildGameScene();
        };
        return Manager();
    }

    /// <summary>The CustomNetworkManager with its LobbyPlayer and NetworkPlayer prefabs, online scene "Lobby", offline scene "MainMenu".</summary>
    public static CustomNetworkManager Manager()
    {
        // The lobby player's row prefab, holding the text the player's name goes into.
        GameObject info = Root("LobbyPlayerInfo");
        With<LobbyPlayerInfo>(info, ("playerNameText", Text<TextMeshProUGUI>(info, "Name")));
        LobbyPlayer lobbyPlayer = With<LobbyPlayer>(Root("LobbyPlayer", typeof(NetworkIdentity)), ("playerInfoPrefab", info));
        // The prefabs go into static fields before the manager exists, because the Game scene
        // builder reads them later.
        gamePlayerPrefab = GamePlayerPrefab();
        bluePrefab = GroundPrefab("GroundPlayerBlue");
        redPrefab = GroundPrefab("GroundPlayerRed");
        deadPrefab = DeadPrefab();
        // With "Lobby" as online scene, StartHost loads it, which runs BuildLobbyScene through the
        // sceneLoaded handler.
        return manager = World.Add<CustomNetworkManager>("NetworkManager", null, ("lobbyPlayerPrefab", lobbyPlayer), ("gamePlayerPrefab", gamePlayerPrefab),
            ("onlineScene", "Lobby"), ("offlineScene", "MainMenu"));
    }

    /// <summary>A scoreboard row: ScoreboardPlayerInfo with ping, name, kill and death texts.</summary>
    static GameObject ScoreRow()
    {
        // One row prefab serves both the scoreboard and the tab score on the NetworkPlayer.
        GameObject row = Root("ScoreRow");
        With<ScoreboardPlayerInfo>(row, ("pingText", Text<TextMeshProUGUI>(row, "Ping")), ("nameText", Text<TextMeshProUGUI>(row, "Name")),
            ("killText", Text<TextMeshProUGUI>(row, "Kill")), ("deathText", Text<TextMeshProUGUI>(row, "Death")));
        return row;
    }

    /// <summary>The NetworkPlayer prefab with its own UI: in-game loadout menu, pause panel, tab score, end text, UiGlobal, fps counter.</summary>
    static NetworkPlayer GamePlayerPrefab()
    {
        GameObject go = Root("NetworkPlayer", typeof(NetworkIdentity));
        Camera cam = Cam(go, "DefaultCamera");
        GameObject ui = World.Obj("UI", go);
        GameObject menuGo = Off(ui, "LoadoutMenu");
        Button[] buttons = new Button[3];
        // Three loadout buttons, each with a Label text for the loadout name.
        for (int i = 0; i < 3; i++) { buttons[i] = Part<Button>(menuGo, "Loadout" + i); Text<TextMeshProUGUI>(buttons[i].gameObject, "Label"); }
        With<LoadoutInGameMenu>(menuGo, ("loadoutButtons", new System.Collections.Generic.List<Button>(buttons)), ("backButton", Part<Button>(menuGo, "Back")));
        GameObject tab = Off(ui, "TabScore");
        // The frag feed entry prefab, with killer and killed texts, given to UiGlobal together
        // with the FragFeed parent.
        GameObject frag = Root("FragInfo");
        With<FragInfoGlobal>(frag, ("infoFragKiller", Text<TextMeshProUGUI>(frag, "Killer")), ("infoFragKilled", Text<TextMeshProUGUI>(frag, "Killed")));
        UiGlobal global = Part<UiGlobal>(ui, "UiGlobal", ("lassCanvas", Part<Canvas>(ui, "ObjectiveCanvas")), ("objectifObj", World.Obj("Objectives", ui)),
            ("prefabInfoFrag", frag), ("parentInfoFrag", World.Obj("FragFeed", ui)));
        GameObject end = Off(ui, "EndMatch");
        // The end-of-match text sits directly on the EndMatch object, which starts inactive.
        end.AddComponent<TextMeshProUGUI>();
        GameObject row = ScoreRow();
        return With<NetworkPlayer>(go, ("defaultCamera", cam), ("scoreboardPlayerInfoPrefab", row), ("tabScoreInfoPrefab", row), ("uiGlobal", global),
            ("uiTabScore", tab), ("refTabScoreBlue", World.Obj("Blue", tab)), ("refTabScoreRed", World.Obj("Red", tab)), ("EndMatchCanvas", end),
            ("pausePanel", Off(ui, "PausePanel")), ("loadoutMenuGO", menuGo), ("objFpsCount", Off(ui, "FpsCount")));
    }

    /// <summary>A ground-player prefab: system, movement, rotation, shoot, weapons, throw, interact, stuff, ship slot; cameras, gun parents, third-person animator and IK, hitboxes, UI.</summary>
    public static GroundPlayerSystem GroundPrefab(string name)
    {
        // Every gameplay component is added up front so the With calls below only set fields on
        // existing components and can point them at each other.
        GameObject go = Root(name, typeof(NetworkIdentity), typeof(NetworkTransform), typeof(Rigidbody), typeof(PlayerInput), typeof(GroundPlayerSystem),
            typeof(GroundPlayerMovement), typeof(GroundPlayerRotation), typeof(GroundPlayerShoot), typeof(WeaponController), typeof(GroundPlayerThrow),
            typeof(GroundPlayerInteract), typeof(GroundPlayerStuff), typeof(PlayerInteractShip), typeof(SoundManager));
        go.tag = "GroundPlayer";
        GroundPlayerSystem system = go.GetComponent<GroundPlayerSystem>();
        GroundPlayerShoot shoot = go.GetComponent<GroundPlayerShoot>();
        WeaponController weapons = go.GetComponent<WeaponController>();
        GroundPlayerMovement movement = go.GetComponent<GroundPlayerMovement>();
        SoundManager sounds = go.GetComponent<SoundManager>();
        GameObject pivot = World.Obj("CameraPivot", go);
        // The pivot for the FPS and objective cameras sits 1.6 units above the player's origin.
        pivot.transform.localPosition = new Vector3(0, 1.6f, 0);
        Camera fps = Cam(pivot, "FpsCamera"), objective = Part<Camera>(pivot, "ObjectifCamera");
        GameObject fpsGo = World.Obj("FPS", pivot), tpsGo = World.Obj("TPS", go);
        Animator animator = tpsGo.AddComponent<Animator>();
        GameObject[] boxes = new GameObject[3];
        // Center height and box height per hitbox: head spans 1.55 to 1.85, top 0.95 to 1.55, down
        // 0.05 to 0.95, so the three boxes stack without gaps or overlap.
        var types = new[] { (GroundPlayerHitboxType.HEAD, 1.7f, 0.3f), (GroundPlayerHitboxType.TOP, 1.25f, 0.6f), (GroundPlayerHitboxType.DOWN, 0.5f, 0.9f) };
        for (int i = 0; i < 3; i++)
        {
            var (type, y, h) = types[i];
            // The child name is the enum value plus Hitbox, e.g. HEADHitbox.
            boxes[i] = Part<BoxCollider>(go, type + "Hitbox", ("center", new Vector3(0, y, 0)), ("size", new Vector3(0.5f, h, 0.5f))).gameObject;
            With<GroundPlayerHitbox>(boxes[i], ("type", type));
        }
        // The local UI starts inactive; its on-ground part holds the interaction prompt.
        GameObject localUI = Off(go, "LocalUI"), onGround = World.Obj("LocalUIOnGround", localUI);
        Part<GroundInteractUi>(onGround, "InteractUi", ("bgInteractImg", Part<Image>(onGround, "InteractBg")), ("curInteractImg", Part<Image>(onGround, "InteractFill")),
            ("text", Text<TextMeshProUGUI>(onGround, "InteractText")));
        GroundWorldUI worldUI = Part<GroundWorldUI>(go, "WorldUI", ("playerNameAllyText", Text<TextMeshProUGUI>(go, "AllyName")),
            ("playerNameEnemyText", Text<TextMeshProUGUI>(go, "EnemyName")));
        // Only the ally name is shown at first.
        World.Get<TMP_Text>(worldUI, "playerNameEnemyText").gameObject.SetActive(false);
        GameObject dropped = Root("DroppedGun", typeof(NetworkIdentity), typeof(DroppedGun));
        With<GroundPlayerSystem>(go, ("groundPlayerShoot", shoot), ("weaponController", weapons), ("curHp", 100f), ("fpsGO", fpsGo), ("tpsGO", tpsGo),
            ("headCollider", boxes[0]), ("topCollider", boxes[1]), ("downCollider", boxes[2]), ("fpsCamera", fps), ("ObjectifCamera", objective),
            ("soundManager", sounds), ("localUI", localUI), ("localUIOnGround", onGround), ("worldUI", worldUI));
        With<GroundPlayerMovement>(go, ("groundPlayerSystem", system), ("groundPlayerShoot", shoot), ("weaponController", weapons), ("TPSCharacterAnimator", animator),
            ("groundCastPos", new Vector3(0, 0.15f, 0)));
        With<GroundPlayerRotation>(go, ("groundPlayerSystem", system), ("groundPlayerShoot", shoot), ("weaponController", weapons), ("cameraPivotGO", pivot));
        With<GroundPlayerShoot>(go, ("weaponController", weapons), ("soundManager", sounds));
        // Shots start from the FPS camera's transform, and gun models go under separate FPS and
        // TPS parents.
        With<WeaponController>(go, ("groundPlayerMovement", movement), ("fpsCamera", fps), ("shootPoint", fps.transform), ("gunFPSParent", World.Obj("GunFPS", fpsGo).transform),
            ("gunTPSParent", World.Obj("GunTPS", tpsGo).transform), ("dropGunPrefab", dropped));
        // The throw component gets the CharacterIK built on the TPS object with a right-hand
        // TwoBoneIKConstraint.
        With<GroundPlayerThrow>(go, ("fpsCamera", fps), ("playerSystem", system), ("groundPlayerMovement", movement), ("TPSCharacterAnimator", animator),
            ("TPSCharacterIK", With<CharacterIK>(tpsGo, ("rightHandIK", Part<UnityEngine.Animations.Rigging.TwoBoneIKConstraint>(tpsGo, "RightHandIK")))));
        With<GroundPlayerInteract>(go, ("fpsCamera", fps));
        With<GroundPlayerStuff>(go, ("weaponController", weapons));
        return system;
    }

    /// <summary>The dead-player prefab: its camera and death screen.</summary>
    static DeadPlayer DeadPrefab()
    {
        GameObject go = Root("DeadPlayer", typeof(NetworkIdentity));
        return With<DeadPlayer>(go, ("deadCam", Cam(go, "DeadCam")), ("canvasDeadScrenn", Off(go, "DeathScreen")));
    }

    /// <summary>Scene "Lobby": LobbyMenu with its player list and hidden launch button, and the loading screen.</summary>
    public static LobbyMenu BuildLobbyScene()
    {
        // The launch button's object starts inactive.
        GameObject launch = World.Obj("LaunchButton", null, false);
        launch.AddComponent<Button>();
        // Built with a RectTransform from the start, since the lobby lays out player rows under
        // this grid.
        RectTransform grid = (RectTransform)new GameObject("PlayerList", typeof(RectTransform)).transform;
        lobby = World.Add<LobbyMenu>("LobbyMenu", null, ("launchButton", launch.GetComponent<Button>()), ("playerInfoList_Grid", grid));
        World.Add<LobbyLoadingScreen>("LoadingScreen");
        return lobby;
    }

    /// <summary>Scene "Game": floor, camera, both game managers, two spawn points per team, team panel with SelectTeamPreview, "@EndCamera".</summary>
    public static void BuildGameScene()
    {
        // A 400 by 400 floor whose top face lies at y 0, as its center is 0.5 below and it is 1
        // thick.
        World.Add<BoxCollider>("Ground", null, ("center", new Vector3(0, -0.5f, 0)), ("size", new Vector3(400, 1, 400)));
        World.Add<Camera>("Main Camera").tag = "MainCamera";
        server = World.Add<ServerGameManager>("ServerGameManager", null, ("groundPlayerBluePrefab", bluePrefab), ("groundPlayerRedPrefab", redPrefab), ("deadPlayerPrefab", deadPrefab));
        server.gameObject.AddComponent<NetworkIdentity>();
        // Takes maxTeamPoint as it is when the scene loads.
        client = World.Add<ClientGameManager>("ClientGameManager", null, ("maxTeamPoint", maxTeamPoint));
        client.gameObject.AddComponent<NetworkIdentity>();
        // Each point is placed at x on the x axis and x/2 on z: blue at (-40, 0, -20) and (-30, 0,
        // -15), red at (30, 0, 15) and (40, 0, 20).
        foreach (var (team, x) in new[] { (Team.BLUE, -40f), (Team.BLUE, -30f), (Team.RED, 30f), (Team.RED, 40f) })
            World.Add<SpawnPoint>("Spawn" + team, null, ("team", team)).transform.position = new Vector3(x, 0, x / 2);
        // The team objects are built inactive and only activated once SelectTeam and its preview
        // have their fields.
        GameObject teams = World.Obj("TeamSelect", null, false);
        selectTeam = With<SelectTeam>(teams, ("panel", World.Obj("TeamPanel", teams)));
        Part<SelectTeamPreview>(teams, "Preview", ("blueTeamPreview", World.Obj("BlueList", teams)), ("redTeamPreview", World.Obj("RedList", teams)),
            ("noneTeamGarbage", World.Obj("NoTeamList", teams)));
        teams.SetActive(true);
        GameObject end = World.Obj("@EndCamera", null, false);
        end.AddComponent<NetworkIdentity>();
        var cams = new System.Collections.Generic.List<(string, object)>();
        // Each side adds four fields named with its prefix, e.g. R_camStart, R_camEnd,
        // R_ModelActivator and R_cam, so EndCameraManager receives eight.
        foreach (string side in new[] { "R_", "B_" })
        {
            cams.Add((side + "camStart", Part<Cinemachine.CinemachineVirtualCamera>(end, side + "CamStart")));
            cams.Add((side + "camEnd", Part<Cinemachine.CinemachineVirtualCamera>(end, side + "CamEnd")));
            cams.Add((side + "ModelActivator", Part<ModelsActivator>(end, side + "Models")));
            cams.Add((side + "cam", Cam(end, side + "Cam")));
        }
        endCamera = With<EndCameraManager>(end, cams.ToArray());
        // Activated only after EndCameraManager has all eight fields.
        end.SetActive(true);
    }

    /// <summary>Builds the first scene, hosts as `name` and launches from the lobby into the Game scene (teams start with `points`).</summary>
    public static NetworkPlayer Launch(string name = "Ripley", int points = 3)
    {
        // FirstScene resets maxTeamPoint, so points is assigned after it and before the Game scene
        // loads.
        FirstScene();
        maxTeamPoint = points;
        NetworkPlayerData.Instance.PlayerName = name;
        World.Frames(1);
        // Hosting loads the online scene Lobby, whose LobbyMenu is in lobby after the next frame.
        manager.StartHost();
        World.Frames(1);
        lobby.Launch();
        // Time and one more frame must pass after launching before NetworkPlayer.Local is read.
        World.Seconds(1.05f);
        World.Frames(1);
        return NetworkPlayer.Local;
    }

    /// <summary>Launches a match as above, chooses loadout `loadout` in the in-game menu, closes it and joins `team`.</summary>
    public static NetworkPlayer Enter(int loadout, Team team, string name = "Ripley", int points = 3)
    {
        Launch(name, points);
        // The in-game loadout menu is found among the local player's children.
        LoadoutInGameMenu menu = NetworkPlayer.Local.GetComponentInChildren<LoadoutInGameMenu>();
        menu.ChooseLoadout(loadout);
        menu.CloseMenu();
        Join(team);
        return NetworkPlayer.Local;
    }

    /// <summary>Clicks the team panel's button for `team`, as the local player.</summary>
    public static void Join(Team team)
    {
        // Any team other than BLUE joins red.
        if (team == Team.BLUE) selectTeam.JoinBlue(); else selectTeam.JoinRed();
        World.Frames(2);
    }

    /// <summary>A second player: a NetworkPlayer from the manager's prefab for a new remote connection, named `name`, in `team`.</summary>
    public static NetworkPlayer SecondPlayer(int connectionId, string name, Team team)
    {
        // A fresh copy of the game player prefab, added on the server for a new client connection
        // with the given id.
        NetworkPlayer player = Object.Instantiate(gamePlayerPrefab);
        NetworkServer.AddPlayerForConnection(new NetworkConnectionToClient(connectionId), player.gameObject);
        // The name is set after the player is added; a frame runs before it joins the team, and
        // two more after.
        player.playerName = name;
        World.Frames(1);
        player.JoinTeam(team);
        World.Frames(2);
        return player;
    }
}
