// Stand-in for Mirror's NetworkIdentity: own code, written from the game's calls. One process, one world: the
// server's object is also the host client's object; NetworkServer and NetworkClient set its state.
using System;
using System.Linq;
using UnityEngine;

namespace Mirror
{
    public class NetworkIdentity : MonoBehaviour
    {
        [NonSerialized] internal uint netIdValue;
        [NonSerialized] internal bool server, client, owned, localPlayer, sceneObject;
        [NonSerialized] internal NetworkConnectionToClient owner;
        [NonSerialized] NetworkBehaviour[] behaviours;

        public uint netId => netIdValue;
        public bool isServer => server;
        public bool isClient => client;
        public bool isLocalPlayer => localPlayer;
        public bool hasAuthority => owned;
        public NetworkConnectionToClient connectionToClient => owner;
        public NetworkConnection connectionToServer => client ? NetworkClient.connection : null;

        public NetworkBehaviour[] NetworkBehaviours =>
            behaviours ??= GetComponentsInChildren<NetworkBehaviour>(true).Where(b => b.netIdentity == this).ToArray();

        internal void ResetBehaviours() => behaviours = null;

        public bool AssignClientAuthority(NetworkConnectionToClient conn)
        {
            if (!server) { Debug.LogError("AssignClientAuthority can only be called on the server for spawned objects."); return false; }
            if (conn == null) { Debug.LogError("AssignClientAuthority for " + name + " owner cannot be null. Use RemoveClientAuthority() instead."); return false; }
            if (owner != null && owner != conn) { Debug.LogError("AssignClientAuthority for " + name + " already has an owner. Use RemoveClientAuthority() first."); return false; }
            owner = conn;
            conn.owned.Add(this);
            NetworkClient.UpdateOwnership(this);
            return true;
        }

        public void RemoveClientAuthority()
        {
            if (!server) { Debug.LogError("RemoveClientAuthority can only be called on the server for spawned objects."); return; }
            if (owner?.identity == this) { Debug.LogError("RemoveClientAuthority cannot remove authority for a player object"); return; }
            ClearOwner();
        }

        internal void ClearOwner()
        {
            if (owner == null) return;
            owner.owned.Remove(this);
            owner = null;
            NetworkClient.UpdateOwnership(this);
        }

        internal void Invoke(string callback, Action<NetworkBehaviour> call)
        {
            foreach (NetworkBehaviour b in NetworkBehaviours)
            {
                try { call(b); }
                catch (Exception e) { Debug.LogError("Exception in " + callback + " of " + b.GetType().Name + ": " + e); }
            }
        }

        // Destroyed by Unity (scene change, Destroy) while spawned: unspawn as the server would.
        void OnDestroy()
        {
            if (netIdValue != 0 && NetworkServer.spawned.TryGetValue(netIdValue, out NetworkIdentity id) && ReferenceEquals(id, this))
                NetworkServer.Unspawn(this);
        }
    }
}
