// Stand-in for Mirror's NetworkManager: own code, written from the game's calls. Starts and stops host, server
// and client in one process, changes scenes through SceneManager and calls the virtual callbacks in Mirror's
// order.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Mirror
{
    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton { get; internal set; }
        public static string networkSceneName { get; protected internal set; } = "";

        public string offlineScene = "";
        public string onlineScene = "";
        public string networkAddress = "localhost";
        public GameObject playerPrefab;
        public bool autoCreatePlayer = true;
        [NonSerialized] bool clientLoadedScene;

        public virtual void Awake()
        {
            if (singleton != null && singleton != this) { Destroy(gameObject); return; }
            singleton = this;
            transform.SetParent(null);
            DontDestroyOnLoad(gameObject);
            NetworkLoop.Ensure();
        }

        /// <summary>
        /// Empty here, while Mirror's Start can start a server by itself when the game runs
        /// headless, depending on its settings.
        /// </summary>
        public virtual void Start() { }

        // ---------------------------------------------------------------- start
        public void StartServer()
        {
            if (NetworkServer.active) { Debug.LogWarning("Server already started."); return; }
            SetupServer();
            LoadOnlineScene();
            NetworkServer.SpawnSceneObjects();
        }

        /// <summary>
        /// Mirror's StartHost also calls the virtual OnStartHost, and this stub has no such
        /// callback.
        /// </summary>
        public void StartHost()
        {
            if (NetworkServer.active || NetworkClient.active) { Debug.LogWarning("Server or Client already started."); return; }
            SetupServer();
            bool loaded = LoadOnlineScene();
            NetworkServer.SpawnSceneObjects();
            NetworkClient.BeginConnect("localhost");
            LocalConnectionToClient conn = NetworkClient.Connected();
            OnStartClient();
            clientLoadedScene = loaded;
            OnServerConnect(conn);
            OnClientConnect();
            if (loaded) OnClientSceneChanged();
            clientLoadedScene = false;
        }

        public void StartClient()
        {
            if (NetworkClient.active) { Debug.LogWarning("Client already started."); return; }
            bool reachable = NetworkClient.BeginConnect(networkAddress);
            OnStartClient();
            if (!reachable) return;
            LocalConnectionToClient conn = NetworkClient.Connected();
            OnServerConnect(conn);
            OnClientConnect();
        }

        void SetupServer()
        {
            NetworkServer.Listen();
            OnStartServer();
        }

        bool LoadOnlineScene()
        {
            if (string.IsNullOrEmpty(onlineScene) || SceneManager.GetActiveScene().name == onlineScene) return false;
            networkSceneName = onlineScene;
            SceneManager.LoadScene(onlineScene);
            return true;
        }

        void LoadOfflineScene()
        {
            if (!string.IsNullOrEmpty(offlineScene) && SceneManager.GetActiveScene().name != offlineScene) SceneManager.LoadScene(offlineScene);
        }

        // ---------------------------------------------------------------- stop
        public void StopHost()
        {
            // Mirror calls the virtual OnStopHost before stopping the client, and this stub has no
            // such callback.
            StopClient();
            StopServer();
        }

        public void StopServer()
        {
            if (!NetworkServer.active) return;
            OnStopServer();
            if (NetworkClient.active) ClientDisconnected();
            NetworkServer.Shutdown();
            networkSceneName = "";
            LoadOfflineScene();
        }

        public void StopClient()
        {
            if (!NetworkClient.active) return;
            LocalConnectionToClient conn = NetworkServer.localConnection;
            if (NetworkServer.active && conn != null)
            {
                NetworkServer.connections.Remove(conn.connectionId);
                OnServerDisconnect(conn);
            }
            ClientDisconnected();
        }

        /// <summary>The client's connection ended (stopped, refused or its server gone).</summary>
        internal void ClientDisconnected()
        {
            NetworkClient.SetDisconnected();
            OnClientDisconnect();
            OnStopClient();
            NetworkClient.Shutdown();
            if (!NetworkServer.active) LoadOfflineScene();
        }

        // ---------------------------------------------------------------- scenes
        public virtual void ServerChangeScene(string newSceneName)
        {
            // Unlike Mirror, this loads with SceneManager.LoadScene rather than LoadSceneAsync and
            // sends no scene message. It also has no OnServerChangeScene before the load and no
            // OnServerSceneChanged after it.
            if (string.IsNullOrWhiteSpace(newSceneName)) { Debug.LogError("ServerChangeScene empty scene name"); return; }
            if (!NetworkServer.active) { Debug.LogError("ServerChangeScene can only be called on an active server."); return; }
            NetworkServer.SetAllClientsNotReady();
            networkSceneName = newSceneName;
            SceneManager.LoadScene(newSceneName);
            NetworkServer.SpawnSceneObjects();
            // Each client loads the scene on its side and then asks to be ready and to add its player again.
            NetworkLoop.Defer(() =>
            {
                if (!NetworkServer.active || networkSceneName != newSceneName) return;
                foreach (NetworkConnectionToClient conn in NetworkServer.connections.Values.ToArray())
                {
                    if (conn is LocalConnectionToClient) { if (NetworkClient.isConnected) OnClientSceneChanged(); continue; }
                    if (!conn.isReady) OnServerReady(conn);
                    if (autoCreatePlayer && conn.identity == null) OnServerAddPlayer(conn);
                }
            });
        }

        // ---------------------------------------------------------------- server callbacks
        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnServerConnect(NetworkConnectionToClient conn) { }
        public virtual void OnServerDisconnect(NetworkConnectionToClient conn) => NetworkServer.DestroyPlayerForConnection(conn);
        public virtual void OnServerReady(NetworkConnectionToClient conn) => NetworkServer.SetClientReady(conn);

        public virtual void OnServerAddPlayer(NetworkConnectionToClient conn)
        {
            if (playerPrefab == null) { Debug.LogError("The PlayerPrefab is empty on the NetworkManager. Please setup a PlayerPrefab object."); return; }
            // Mirror places the player at the position and rotation from GetStartPosition when
            // there is one. This stub always instantiates at the prefab's own placement.
            GameObject player = Instantiate(playerPrefab);
            player.name = playerPrefab.name + " [connId=" + conn.connectionId + "]";
            NetworkServer.AddPlayerForConnection(conn, player);
        }

        // ---------------------------------------------------------------- client callbacks
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }

        public virtual void OnClientConnect()
        {
            if (clientLoadedScene) return;
            if (!NetworkClient.ready) NetworkClient.Ready();
            if (autoCreatePlayer) NetworkClient.AddPlayer();
        }

        public virtual void OnClientDisconnect() { }

        public virtual void OnClientSceneChanged()
        {
            if (!NetworkClient.isConnected) return;
            if (!NetworkClient.ready) NetworkClient.Ready();
            if (autoCreatePlayer && NetworkClient.localPlayer == null) NetworkClient.AddPlayer();
        }
    }
}
