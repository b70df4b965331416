/*
 * Mirror network manager that spawns a lobby player or a game player for each connection,
 * depending on a server-side state. The state comes from the active scene name when the server
 * starts, and LaunchGame and LaunchLobby switch it when they change scene. Client connect and
 * disconnect are passed on to static events for other scripts.
 */
using System.Collections.Generic;
using Mirror;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CustomNetworkManager : NetworkManager
{
    public enum NetworkGameState {
        LOBBY,
        GAME
    }
    [Header("Lobby")]
    [SerializeField] private LobbyPlayer lobbyPlayerPrefab;

    [Header("Game")]
    [SerializeField] private NetworkPlayer gamePlayerPrefab;

    /// <summary>
    /// Static, so subscriptions stay attached across manager instances until removed; each event is
    /// raised only if something has subscribed.
    /// </summary>
    public static System.Action OnClientConnected;
    public static System.Action OnClientDisconnected;

    public List<LobbyPlayer> lobbyPlayerList = new List<LobbyPlayer>();
    public List<NetworkPlayer> gamePlayerList = new List<NetworkPlayer>();

    private NetworkGameState networkGameState;

    public override void OnStartServer() {
        // Any scene name other than "Game" counts as the lobby.
        if(SceneManager.GetActiveScene().name == "Game")
        {
            networkGameState = NetworkGameState.GAME;
        }
        else
        {
            networkGameState = NetworkGameState.LOBBY;
        }
    }

    public override void OnServerConnect(NetworkConnectionToClient conn) {
    }

    public override void OnServerAddPlayer(NetworkConnectionToClient conn)
    {
        if(networkGameState == NetworkGameState.LOBBY)
        {
            LobbyPlayer spawnLobByPlayer = Instantiate(lobbyPlayerPrefab);

            // Names the instance after the prefab plus the connection id; for example, a prefab
            // "X" on connection 3 becomes "X [connId=3]".
            spawnLobByPlayer.name = $"{lobbyPlayerPrefab.name} [connId={conn.connectionId}]";

            NetworkServer.AddPlayerForConnection(conn, spawnLobByPlayer.gameObject);
        }
        else if(networkGameState == NetworkGameState.GAME)
        {
            NetworkPlayer spawnGamePlayer = Instantiate(gamePlayerPrefab);

            spawnGamePlayer.name = $"{gamePlayerPrefab.name} [connId={conn.connectionId}]";

            NetworkServer.AddPlayerForConnection(conn, spawnGamePlayer.gameObject);
        }
    }

    public override void OnServerDisconnect(NetworkConnectionToClient conn)
    {
        base.OnServerDisconnect(conn);
    }

    public override void OnClientConnect()
    {
        base.OnClientConnect();

        OnClientConnected?.Invoke();
    }

    public override void OnClientDisconnect()
    {
        base.OnClientDisconnect();

        OnClientDisconnected?.Invoke();
    }

    public void LaunchGame() {
        ServerChangeScene("Game");

        // Set right after the scene change is requested, so players added from then on get the
        // game prefab.
        networkGameState = NetworkGameState.GAME;
    }

    public void LaunchLobby() {
        ServerChangeScene("Lobby");

        networkGameState = NetworkGameState.LOBBY;
    }
}
