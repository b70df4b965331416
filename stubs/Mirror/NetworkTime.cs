// Stand-in for Mirror's NetworkTime: own code, written from the game's calls. A connected client pings the
// server every PingFrequency seconds; the ping and its pong go through the host's local connection as its other
// messages do (deferred steps), and rtt is the last round trip measured on their return.
using UnityEngine;

namespace Mirror
{
    public static class NetworkTime
    {
        public static float PingFrequency = 2f;
        public static double rtt { get; private set; }
        static double lastPingTime = double.NegativeInfinity;

        internal static void UpdateClient()
        {
            if (Time.unscaledTime - lastPingTime < PingFrequency) return;
            lastPingTime = Time.unscaledTime;
            NetworkPingMessage ping = new NetworkPingMessage { clientTime = Time.unscaledTime };
            NetworkLoop.Defer(() => OnServerPing(ping));
        }

        static void OnServerPing(NetworkPingMessage ping)
        {
            NetworkPongMessage pong = new NetworkPongMessage { clientTime = ping.clientTime, serverTime = Time.unscaledTime };
            NetworkLoop.Defer(() => rtt = Time.unscaledTime - pong.clientTime);
        }

        internal static void ResetStatics() { rtt = 0; lastPingTime = double.NegativeInfinity; }
    }
}
