// Stand-in for Mirror's NetworkTime: own code, written from the game's calls.
namespace Mirror
{
    public static class NetworkTime
    {
        public static float PingFrequency = 2f;
    }
}
