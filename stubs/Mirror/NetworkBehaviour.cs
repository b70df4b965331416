// Stand-in for Mirror's NetworkBehaviour: own code, written from the game's calls. State comes from the
// object's NetworkIdentity; the OnStart/OnStop callbacks are called by NetworkServer and NetworkClient.
using System;
using UnityEngine;

namespace Mirror
{
    public class NetworkBehaviour : MonoBehaviour
    {
        [NonSerialized] NetworkIdentity identityCache;

        public NetworkIdentity netIdentity
        {
            get
            {
                if (identityCache == null) identityCache = GetComponentInParent<NetworkIdentity>(true);
                return identityCache;
            }
        }
        public uint netId => netIdentity != null ? netIdentity.netId : 0;
        public bool isServer => netIdentity != null && netIdentity.isServer;
        public bool isClient => netIdentity != null && netIdentity.isClient;
        public bool isLocalPlayer => netIdentity != null && netIdentity.isLocalPlayer;
        public bool hasAuthority => netIdentity != null && netIdentity.hasAuthority;
        public NetworkConnectionToClient connectionToClient => netIdentity != null ? netIdentity.connectionToClient : null;
        public NetworkConnection connectionToServer => netIdentity != null ? netIdentity.connectionToServer : null;
        public byte ComponentIndex => (byte)Math.Max(0, Array.IndexOf(netIdentity.NetworkBehaviours, this));

        public virtual void OnStartServer() { }
        public virtual void OnStopServer() { }
        public virtual void OnStartClient() { }
        public virtual void OnStopClient() { }
        public virtual void OnStartLocalPlayer() { }
        public virtual void OnStopLocalPlayer() { }
        public virtual void OnStartAuthority() { }
        public virtual void OnStopAuthority() { }

        public struct NetworkBehaviourSyncVar
        {
            public uint netId;
            public byte componentIndex;
            public NetworkBehaviourSyncVar(uint netId, int componentIndex) { this.netId = netId; this.componentIndex = (byte)componentIndex; }
        }
    }
}
