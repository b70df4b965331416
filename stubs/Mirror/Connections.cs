// Stand-in for Mirror's connections: own code, written from the game's calls. Connection 0 is the host's
// local client; a test brings in further players with `new NetworkConnectionToClient(id)`.
using System.Collections.Generic;

namespace Mirror
{
    public abstract class NetworkConnection
    {
        public readonly int connectionId;
        public bool isReady;
        public NetworkIdentity identity { get; internal set; }
        internal readonly HashSet<NetworkIdentity> owned = new HashSet<NetworkIdentity>(ReferenceEqualityComparer.Instance);

        protected NetworkConnection(int connectionId) { this.connectionId = connectionId; }

        public virtual string address => "localhost";
        public abstract void Disconnect();
        public override string ToString() => "connection(" + connectionId + ")";
    }

    public class NetworkConnectionToClient : NetworkConnection
    {
        public NetworkConnectionToClient(int networkConnectionId) : base(networkConnectionId) { }
        public override void Disconnect() => NetworkServer.Disconnect(this);
    }

    // The host's own client as the server sees it.
    public class LocalConnectionToClient : NetworkConnectionToClient
    {
        public LocalConnectionToClient() : base(0) { }
    }

    public class NetworkConnectionToServer : NetworkConnection
    {
        readonly string serverAddress;
        public NetworkConnectionToServer(string address) : base(0) { serverAddress = address; }
        public override string address => serverAddress;
        public override void Disconnect() => NetworkClient.Disconnect();
    }
}
