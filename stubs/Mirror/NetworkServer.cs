// Stand-in for Mirror's NetworkServer: own code, written from the game's calls. One process, one world: it
// keeps the spawned objects (shared with NetworkClient), their owners and the connections.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace Mirror
{
    public static class NetworkServer
    {
        static uint nextNetId = 1;
        public static bool active { get; internal set; }
        public static readonly Dictionary<uint, NetworkIdentity> spawned = new Dictionary<uint, NetworkIdentity>();
        public static readonly Dictionary<int, NetworkConnectionToClient> connections = new Dictionary<int, NetworkConnectionToClient>();
        public static LocalConnectionToClient localConnection { get; internal set; }

        internal static void Listen() { NetworkLoop.Ensure(); active = true; }

        internal static LocalConnectionToClient AddLocalConnection()
        {
            localConnection = new LocalConnectionToClient();
            connections[0] = localConnection;
            return localConnection;
        }

        public static void Spawn(GameObject obj, NetworkConnection ownerConnection = null) => SpawnObject(obj, ownerConnection as NetworkConnectionToClient, false);
        public static void Spawn(GameObject obj, GameObject ownerPlayer)
        {
            NetworkIdentity ownerIdentity = ownerPlayer != null ? ownerPlayer.GetComponent<NetworkIdentity>() : null;
            if (ownerIdentity == null) { Debug.LogError("Player object has no NetworkIdentity"); return; }
            if (ownerIdentity.connectionToClient == null) { Debug.LogError("Player object is not a player."); return; }
            SpawnObject(obj, ownerIdentity.connectionToClient, false);
        }

        static void SpawnObject(GameObject obj, NetworkConnectionToClient owner, bool sceneObject)
        {
            if (!active) { Debug.LogError("SpawnObject for " + obj + ", NetworkServer is not active. Cannot spawn objects without an active server."); return; }
            if (obj == null) { Debug.LogError("SpawnObject: object is null"); return; }
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity == null) { Debug.LogError("SpawnObject " + obj + " has no NetworkIdentity. Please add a NetworkIdentity to " + obj); return; }
            if (identity.server && spawned.ContainsKey(identity.netId)) return;
            identity.ResetBehaviours();
            identity.netIdValue = nextNetId++;
            identity.server = true;
            identity.sceneObject = sceneObject;
            spawned[identity.netId] = identity;
            if (owner != null) { identity.owner = owner; owner.owned.Add(identity); }
            identity.Invoke("OnStartServer", b => b.OnStartServer());
            // As Mirror's local connection does, the host client handles the spawn at its next update.
            NetworkLoop.Defer(() => { if (localConnection != null && localConnection.isReady && identity != null && identity.server) NetworkClient.Show(identity); });
        }

        /// <summary>Spawns the active, not yet spawned NetworkIdentities of the active scene (Unity's scene objects).</summary>
        internal static void SpawnSceneObjects()
        {
            // Mirror's SpawnObjects first activates the inactive scene objects of every loaded
            // scene and then spawns them. Here only the active scene is searched, and
            // GetComponentsInChildren without includeInactive skips inactive objects.
            if (!active) return;
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
                foreach (NetworkIdentity identity in root.GetComponentsInChildren<NetworkIdentity>())
                    if (!identity.server) SpawnObject(identity.gameObject, null, true);
        }

        public static bool AddPlayerForConnection(NetworkConnectionToClient conn, GameObject player)
        {
            NetworkIdentity identity = player != null ? player.GetComponent<NetworkIdentity>() : null;
            if (identity == null) { Debug.LogWarning("AddPlayer: playerGameObject has no NetworkIdentity. Please add a NetworkIdentity to " + player); return false; }
            if (!active) { Debug.LogError("AddPlayerForConnection: NetworkServer is not active."); return false; }
            if (conn.identity != null) { Debug.Log("AddPlayer: player object already exists"); return false; }
            connections[conn.connectionId] = conn;
            conn.identity = identity;
            SetClientReady(conn);
            BecomePlayer(conn, identity);
            return true;
        }

        static void BecomePlayer(NetworkConnectionToClient conn, NetworkIdentity identity)
        {
            if (!identity.server) { SpawnObject(identity.gameObject, conn, false); return; }
            identity.owner = conn;
            conn.owned.Add(identity);
            NetworkClient.UpdateOwnership(identity);
        }

        public static void Destroy(GameObject obj)
        {
            if (obj == null) return;
            NetworkIdentity identity = obj.GetComponent<NetworkIdentity>();
            if (identity != null) Unspawn(identity);
            Object.Destroy(obj);
        }

        public static void DestroyPlayerForConnection(NetworkConnectionToClient conn)
        {
            foreach (NetworkIdentity identity in conn.owned.ToArray()) if (identity != null) Destroy(identity.gameObject);
            if (conn.identity != null) Destroy(conn.identity.gameObject);
            conn.identity = null;
            conn.owned.Clear();
        }

        /// <summary>Stops a spawned object: the client callbacks (host), then OnStopServer; it leaves `spawned`.</summary>
        internal static void Unspawn(NetworkIdentity identity)
        {
            if (!spawned.TryGetValue(identity.netId, out NetworkIdentity found) || !ReferenceEquals(found, identity)) return;
            NetworkClient.Hide(identity);
            spawned.Remove(identity.netId);
            if (identity.server) { identity.server = false; identity.Invoke("OnStopServer", b => b.OnStopServer()); }
            if (identity.owner != null)
            {
                identity.owner.owned.Remove(identity);
                if (ReferenceEquals(identity.owner.identity, identity)) identity.owner.identity = null;
                identity.owner = null;
            }
        }

        internal static void SetClientReady(NetworkConnectionToClient conn)
        {
            conn.isReady = true;
            if (conn is LocalConnectionToClient)
            {
                NetworkClient.ready = true;
                foreach (NetworkIdentity identity in spawned.Values.ToArray()) if (identity != null && identity.server) NetworkClient.Show(identity);
            }
        }

        internal static void SetAllClientsNotReady()
        {
            foreach (NetworkConnectionToClient conn in connections.Values) conn.isReady = false;
            if (localConnection != null) NetworkClient.ready = false;
        }

        internal static void Disconnect(NetworkConnectionToClient conn)
        {
            if (conn is LocalConnectionToClient) { if (NetworkManager.singleton != null) NetworkManager.singleton.StopClient(); else NetworkClient.Disconnect(); return; }
            if (!connections.TryGetValue(conn.connectionId, out NetworkConnectionToClient known) || known != conn) return;
            connections.Remove(conn.connectionId);
            conn.isReady = false;
            if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerDisconnect(conn);
            else DestroyPlayerForConnection(conn);
        }

        internal static void RemoveLocalConnection()
        {
            if (localConnection == null) return;
            connections.Remove(0);
            localConnection.isReady = false;
            localConnection = null;
        }

        /// <summary>Stops every spawned object (OnStopServer), destroys those that are not scene objects and resets the rest.</summary>
        internal static void Shutdown()
        {
            foreach (NetworkIdentity identity in spawned.Values.ToArray())
            {
                if ((object)identity == null) continue;
                Unspawn(identity);
                if (identity.sceneObject) { identity.netIdValue = 0; identity.sceneObject = false; }
                else if (identity != null) Object.Destroy(identity.gameObject);
            }
            spawned.Clear();
            foreach (NetworkConnectionToClient conn in connections.Values) { conn.isReady = false; conn.identity = null; conn.owned.Clear(); }
            connections.Clear();
            localConnection = null;
            active = false;
        }

        internal static void ResetStatics()
        {
            spawned.Clear(); connections.Clear();
            localConnection = null; active = false; nextNetId = 1;
        }
    }
}
