// Lobby, entering the match (loadout and team), scoreboard, pause and quit, match end.
using System.Linq;
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Tests here start a host through the match scenes. Asserts placed right after a call, with no
/// Frames or Seconds between them, expect that call to take effect at once.
/// </summary>
public class MatchTests : World
{
    [Fact]
    public void LobbyListsHostLaunchesIntoGameAndLeaveGoesOffline()
    {
        CustomNetworkManager manager = Match.FirstScene();
        // The name is set before StartHost, and the host's lobby row is expected to show it in its
        // text. The launch button is expected to be active for the host.
        NetworkPlayerData.Instance.PlayerName = "Ripley";
        Frames(1);
        manager.StartHost();
        Frames(1);
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        LobbyPlayerInfo row = Match.lobby.playerInfoList_Grid.GetComponentInChildren<LobbyPlayerInfo>();
        Assert.Equal("Ripley", row.GetComponentInChildren<TMP_Text>().text);
        Assert.True(Get<UnityEngine.UI.Button>(Match.lobby, "launchButton").gameObject.activeSelf);

        // No frame runs between Leave and these asserts, so leaving must stop both server and
        // client and load MainMenu at once.
        Match.lobby.Leave();
        Assert.False(NetworkServer.active || NetworkClient.active);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

        // Starting the host again from the main menu checks that the manager can be reused after
        // leaving. After Launch, the loading screen is expected one frame later, and the Game
        // scene only after about a second more.
        manager.StartHost();
        Frames(1);
        Match.lobby.Launch();
        Frames(1);
        Assert.True(LobbyLoadingScreen.instance.gameObject.activeSelf);
        Seconds(1f);
        Frames(1);
        Assert.Equal("Game", SceneManager.GetActiveScene().name);
        // In Game, the host connection's identity must be a NetworkPlayer and no LobbyPlayer may
        // be left, so lobby players are replaced rather than kept alongside.
        Assert.NotNull(NetworkServer.localConnection.identity.GetComponent<NetworkPlayer>());
        Assert.Empty(Object.FindObjectsOfType<LobbyPlayer>());
        NoErrors();
    }

    [Fact]
    public void SpawnOpensLoadoutMenuThenTeamPanelAndTeamChoiceSpawnsTheAvatar()
    {
        NetworkPlayer player = Match.Launch();
        LoadoutInGameMenu menu = player.GetComponentInChildren<LoadoutInGameMenu>();
        Assert.NotNull(menu);
        Assert.False(Match.selectTeam.panel.activeSelf);

        // Order matters here: the team panel stays hidden while the loadout menu is open. It is
        // expected only once ChooseLoadout(1) and CloseMenu have both run.
        menu.ChooseLoadout(1);
        menu.CloseMenu();
        Assert.False(menu.gameObject.activeSelf);
        Assert.True(Match.selectTeam.panel.activeSelf);

        // Loadout 1 gives HSRC as primary, already equipped, and PX9 as secondary. The avatar must
        // stand within 0.01 of one of the blue spawn points.
        Match.Join(Team.BLUE);
        GroundPlayerSystem avatar = player.groundPlayer;
        Assert.Equal("GroundPlayerBlue(Clone)", avatar.name);
        Assert.Contains(ServerGameManager.blueTeamSpawnList, p => Vector3.Distance(p.transform.position, avatar.transform.position) < 0.01f);
        GroundPlayerStuff stuff = avatar.GetComponent<GroundPlayerStuff>();
        Assert.Equal(("HSRC", "PX9"), (stuff.primaryWeapon.gunName, stuff.secondaryWeapon.gunName));
        Assert.Equal("HSRC", avatar.weaponController.equippedGun.gunName);
        Frames(30);
        Assert.Equal(PlayerState.GROUND, player.playerState);

        // Joining the team the player is already on keeps the same avatar instance instead of
        // respawning it.
        Match.Join(Team.BLUE);
        Assert.Same(avatar, player.groundPlayer);

        // Switching to red replaces the avatar. `avatar == null` uses Unity's overloaded equality,
        // which is true for a destroyed object where Assert.Null would still see a live reference.
        Match.Join(Team.RED);
        Assert.Equal("GroundPlayerRed(Clone)", player.groundPlayer.name);
        Assert.True(avatar == null);
        Assert.Contains(ServerGameManager.redTeamSpawnList, p => Vector3.Distance(p.transform.position, player.groundPlayer.transform.position) < 0.01f);
        // The server's team lists must move the player across rather than list it on both teams.
        Assert.Equal(new[] { player }, Match.server.redTeamPlayerList);
        Assert.Empty(Match.server.blueTeamPlayerList);
        Frames(30);
        Assert.Same(player.groundPlayer.fpsCamera, player.currentCamera);
        NoErrors();
    }

    /// <summary>
    /// Picks the first scoreboard row, inactive ones included, that has a text exactly equal to
    /// `name`; Contains tests list membership here, not a substring. It joins all of that row's
    /// texts with spaces in hierarchy order, which the tests read as ping, name, kills, deaths,
    /// e.g. "0 Ripley 3 0". First throws when no row matches.
    /// </summary>
    static string Row(GameObject list, string name) =>
        string.Join(" ", list.GetComponentsInChildren<ScoreboardPlayerInfo>(true).Select(r => r.GetComponentsInChildren<TMP_Text>(true).Select(t => t.text))
            .Where(t => t.Contains(name)).First());

    [Fact]
    public void ScoreboardRowsFollowTeamNameKillsDeathsAndPingAndTabShowsWhileHeld()
    {
        NetworkPlayer host = Match.Enter(0, Team.BLUE);
        NetworkPlayer other = Match.SecondPlayer(1, "Vasquez", Team.RED);
        SelectTeamPreview preview = SelectTeamPreview.instance;
        GameObject blue = preview.GetTeamPreviewObject(Team.BLUE), red = preview.GetTeamPreviewObject(Team.RED);
        Assert.Equal("0 Ripley 0 0", Row(blue, "Ripley"));
        Assert.Equal("0 Vasquez 0 0", Row(red, "Vasquez"));

        // Kills and deaths are set directly on the players. One frame later, both team rows and
        // the host's own tab scoreboard copy must show them.
        host.playerKill = 3;
        other.playerDeath = 1;
        Frames(1);
        Assert.Equal("0 Ripley 3 0", Row(blue, "Ripley"));
        Assert.Equal("0 Vasquez 0 1", Row(red, "Vasquez"));
        Assert.Equal("0 Ripley 3 0", Row(Get<GameObject>(host, "refTabScoreBlue"), "Ripley"));

        // After a second of traffic the round-trip time is expected to lie between 1 ms and 100
        // ms. The row's first field must parse back to that same value to four decimal places.
        Seconds(1f);
        Assert.InRange(NetworkTime.rtt, 0.001, 0.1);
        Assert.Equal(NetworkTime.rtt, float.Parse(Row(blue, "Ripley").Split(' ')[0]), 4);

        // The tab scoreboard shows only while Tab is held: it is visible two frames after the
        // press and hidden one frame after the release.
        Keyboard.current.tabKey.Set(true);
        Frames(2);
        Assert.True(host.uiTabScore.activeSelf);
        Keyboard.current.tabKey.Set(false);
        Frames(1);
        Assert.False(host.uiTabScore.activeSelf);

        // The second player moves to blue and then disconnects. The blue ground-player list must
        // then hold only the host avatar's netId, so the leaver's entry is removed.
        other.JoinTeam(Team.BLUE);
        Frames(2);
        other.connectionToClient.Disconnect();
        Frames(1);
        Assert.Equal(new[] { host.groundPlayer.netId }, Match.server.blueTeamGroundPlayerNetID);
        NoErrors();
    }

    [Fact]
    public void EscapePausesAndResumesGroundInputAndQuitStopsTheHost()
    {
        NetworkPlayer player = Match.Enter(0, Team.BLUE);
        GroundPlayerSystem avatar = player.groundPlayer;
        GameObject pause = Get<GameObject>(player, "pausePanel");
        Assert.True(avatar.controls.PlayerOnGround.Get().enabled);

        // The first Escape pauses: it turns off the PlayerOnGround map and PlayerInput and frees a
        // visible, confined cursor. The second Escape restores input and locks the cursor again.
        Press(KeyCode.Escape);
        Assert.True(pause.activeSelf);
        Assert.False(avatar.controls.PlayerOnGround.Get().enabled);
        Assert.False(avatar.GetComponent<PlayerInput>().enabled);
        Assert.True(Cursor.visible);
        Assert.Equal(CursorLockMode.Confined, Cursor.lockState);

        Press(KeyCode.Escape);
        Assert.False(pause.activeSelf);
        Assert.True(avatar.controls.PlayerOnGround.Get().enabled);
        Assert.True(avatar.GetComponent<PlayerInput>().enabled);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // QuitGame must stop host and client at once. After two frames a new host is expected to
        // start in the lobby with a LobbyPlayer.
        player.QuitGame();
        Assert.False(NetworkServer.active || NetworkClient.active);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Frames(2);
        NetworkManager.singleton.StartHost();
        Frames(1);
        Assert.NotNull(NetworkServer.localConnection.identity.GetComponent<LobbyPlayer>());
        NoErrors();
    }

    [Fact]
    public void OnAServerWithNoClientOfItsOwnTheHudWaitsAndADeathTakesATeamPoint()
    {
        // This server has no local client. The player is made by hand on a connection with id 1
        // and put on blue. The kill must still be counted on the ClientGameManager, leaving blue
        // one point below red's 3, with no error from the player's start-up.
        Match.FirstScene();
        Frames(1);
        Match.manager.StartServer();
        Match.manager.LaunchGame();
        Frames(1);
        NetworkPlayer player = Object.Instantiate(Match.gamePlayerPrefab);
        NetworkServer.AddPlayerForConnection(new NetworkConnectionToClient(1), player.gameObject);
        Match.server.ChangePlayerTeam(player, Team.BLUE);
        Frames(2);
        Match.server.KillPlayer(player);
        Frames(1);
        Assert.Equal((2, 3), (Match.client.blueTeamPoint, Match.client.redTeamPoint));
        NoErrors();
    }

    [Fact]
    public void TwoBlueDeathsEndTheMatchForRedAndEveryoneReturnsToTheLobby()
    {
        // With only 2 points per team, the first blue death leaves blue at 1 and the game still
        // running; the second death ends it for red. 150 damage is enough to kill either avatar.
        NetworkPlayer host = Match.Enter(0, Team.BLUE, points: 2);
        NetworkPlayer other = Match.SecondPlayer(1, "Hicks", Team.BLUE);
        other.groundPlayer.TakeDamage(150f, Vector3.zero);
        Frames(1);
        Assert.Equal((1, 2), (Match.client.blueTeamPoint, Match.client.redTeamPoint));
        Assert.False(Match.client.gameEnd);

        host.groundPlayer.TakeDamage(150f, Vector3.zero);
        Frames(2);
        Assert.True(Match.client.gameEnd);
        Assert.Equal(Team.RED, Match.client.winningTeam);
        // The end text, and B_cam as current camera, are expected at once and still after 5 s. The
        // return to the lobby comes only after 12 more seconds, with both connections then holding
        // LobbyPlayer identities.
        TextMeshProUGUI end = Get<GameObject>(host, "EndMatchCanvas").GetComponent<TextMeshProUGUI>();
        Assert.True(end.gameObject.activeInHierarchy);
        Assert.Equal("Red squad Win", end.text);
        Assert.Same(Match.endCamera.B_cam, host.currentCamera);
        Assert.True(Match.endCamera.B_cam.gameObject.activeSelf);
        Seconds(5f);
        Assert.Same(Match.endCamera.B_cam, host.currentCamera);
        Assert.True(Match.endCamera.B_cam.gameObject.activeSelf);

        Seconds(12f);
        Frames(1);
        Assert.Equal("Lobby", SceneManager.GetActiveScene().name);
        Assert.Equal(2, NetworkServer.connections.Count);
        Assert.All(NetworkServer.connections.Values, c => Assert.NotNull(c.identity.GetComponent<LobbyPlayer>()));
        NoErrors();
    }
}
