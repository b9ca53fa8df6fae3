// Stand-in for Plugin.Connectivity: whether this machine has a network interface that is up.
namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        public static Connectivity Current { get; } = new();
    }

    public class Connectivity
    {
        public bool IsConnected => System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
    }
}
