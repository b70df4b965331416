// Stand-in for Mirror's NetworkClient: own code, written from the game's calls. A client connects only to a
// server running in this process at a local address; otherwise it tries for a second and the connection
// fails, as a refused one does. Its `spawned` is the server's: the host is one world.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public static class NetworkClient
    {
        enum State { Disconnected, Connecting, Connected }
        static State state;
        static float connectStartTime;
        static int connectStartFrame;
        internal const float ConnectTimeout = 1f;

        public static bool active => state != State.Disconnected;
        public static bool isConnected => state == State.Connected;
        public static bool ready { get; internal set; }
        public static NetworkConnectionToServer connection { get; internal set; }
        public static NetworkIdentity localPlayer { get; internal set; }
        public static Dictionary<uint, NetworkIdentity> spawned => NetworkServer.spawned;

        internal static bool IsLocalAddress(string address)
        {
            string a = (address ?? "").Trim().ToLowerInvariant();
            return a == "localhost" || a == "127.0.0.1";
        }

        /// <summary>Starts trying; connects at once when a server of this process listens at a local address.</summary>
        internal static bool BeginConnect(string address)
        {
            NetworkLoop.Ensure();
            connection = new NetworkConnectionToServer(address);
            state = State.Connecting;
            connectStartTime = Time.unscaledTime;
            connectStartFrame = Time.frameCount;
            return NetworkServer.active && IsLocalAddress(address);
        }

        internal static LocalConnectionToClient Connected()
        {
            state = State.Connected;
            return NetworkServer.AddLocalConnection();
        }

        internal static void Tick()
        {
            if (state == State.Connecting && Time.frameCount > connectStartFrame && Time.unscaledTime - connectStartTime >= ConnectTimeout - 1e-4f)
            {
                if (NetworkManager.singleton != null) NetworkManager.singleton.ClientDisconnected();
                else Shutdown();
            }
            if (state == State.Connected) NetworkTime.UpdateClient();
        }

        public static bool Ready()
        {
            if (ready) { Debug.LogError("NetworkClient is already ready. It shouldn't be called twice."); return false; }
            if (connection == null || !isConnected) { Debug.LogError("Ready() called with invalid connection object: conn=null"); return false; }
            ready = true;
            connection.isReady = true;
            LocalConnectionToClient conn = NetworkServer.localConnection;
            if (conn != null)
            {
                if (NetworkManager.singleton != null) NetworkManager.singleton.OnServerReady(conn);
                else NetworkServer.SetClientReady(conn);
            }
            return true;
        }

        public static bool AddPlayer()
        {
            if (connection == null || !isConnected) { Debug.LogError("AddPlayer requires a valid NetworkClient.connection."); return false; }
            if (!ready) { Debug.LogError("AddPlayer requires a ready NetworkClient."); return false; }
            if (localPlayer != null) { Debug.LogWarning("NetworkClient.AddPlayer: a PlayerController was already added. Did you call AddPlayer twice?"); return false; }
            LocalConnectionToClient conn = NetworkServer.localConnection;
            if (conn != null && NetworkManager.singleton != null) NetworkManager.singleton.OnServerAddPlayer(conn);
            return true;
        }

        /// <summary>The host client starts seeing a spawned object: OnStartClient, OnStartAuthority, OnStartLocalPlayer.</summary>
        internal static void Show(NetworkIdentity identity)
        {
            if (identity.client || !isConnected || !ready) return;
            LocalConnectionToClient conn = NetworkServer.localConnection;
            identity.client = true;
            identity.owned = conn != null && ReferenceEquals(identity.owner, conn);
            identity.localPlayer = conn != null && ReferenceEquals(conn.identity, identity);
            if (identity.localPlayer) localPlayer = identity;
            NetworkLoop.Record(identity);
            identity.Invoke("OnStartClient", b => b.OnStartClient());
            if (identity.owned) identity.Invoke("OnStartAuthority", b => b.OnStartAuthority());
            if (identity.localPlayer) identity.Invoke("OnStartLocalPlayer", b => b.OnStartLocalPlayer());
        }

        /// <summary>The host client stops seeing an object: OnStopLocalPlayer, OnStopAuthority, OnStopClient.</summary>
        internal static void Hide(NetworkIdentity identity)
        {
            if (!identity.client) return;
            if (identity.localPlayer) LosePlayer(identity);
            if (identity.owned) { identity.owned = false; identity.Invoke("OnStopAuthority", b => b.OnStopAuthority()); }
            identity.client = false;
            NetworkLoop.Forget(identity);
            identity.Invoke("OnStopClient", b => b.OnStopClient());
        }

        internal static void LosePlayer(NetworkIdentity identity)
        {
            if (ReferenceEquals(localPlayer, identity)) localPlayer = null;
            if (!identity.localPlayer) return;
            identity.localPlayer = false;
            identity.Invoke("OnStopLocalPlayer", b => b.OnStopLocalPlayer());
        }

        /// <summary>Brings the host client's view of ownership up to date (authority given, taken, or player chosen).</summary>
        internal static void UpdateOwnership(NetworkIdentity identity)
        {
            if (!identity.client) { Show(identity); return; }
            LocalConnectionToClient conn = NetworkServer.localConnection;
            bool owned = conn != null && ReferenceEquals(identity.owner, conn);
            if (owned != identity.owned)
            {
                identity.owned = owned;
                if (owned) identity.Invoke("OnStartAuthority", b => b.OnStartAuthority());
                else identity.Invoke("OnStopAuthority", b => b.OnStopAuthority());
            }
            if (!identity.localPlayer && conn != null && ReferenceEquals(conn.identity, identity))
            {
                identity.localPlayer = true;
                localPlayer = identity;
                identity.Invoke("OnStartLocalPlayer", b => b.OnStartLocalPlayer());
            }
        }

        public static void Disconnect()
        {
            if (!active) return;
            if (NetworkManager.singleton != null) NetworkManager.singleton.StopClient();
            else Shutdown();
        }

        internal static void SetDisconnected() { state = State.Disconnected; ready = false; }

        /// <summary>Stops the client's view of every object and forgets the connection.</summary>
        internal static void Shutdown()
        {
            SetDisconnected();
            foreach (NetworkIdentity identity in NetworkServer.spawned.Values.ToArray()) if ((object)identity != null) Hide(identity);
            if (connection != null) connection.isReady = false;
            connection = null;
            localPlayer = null;
            NetworkServer.RemoveLocalConnection();
        }

        internal static void ResetStatics()
        {
            state = State.Disconnected; ready = false; connection = null; localPlayer = null;
        }
    }
}
