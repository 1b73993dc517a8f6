// Stand-in for the unserved package Xam.Plugin.Connectivity (namespace Plugin.Connectivity):
// only CrossConnectivity.Current.IsConnected, which the web API client checks before each call.
// It reports this machine's state: connected while any network interface is up, loopback
// included, so a web API stand-in on 127.0.0.1 is reachable on a machine without internet.
using System.Linq;
using System.Net.NetworkInformation;

namespace Plugin.Connectivity
{
    public static class CrossConnectivity
    {
        private static readonly Connectivity current = new Connectivity();

        public static Connectivity Current
        {
            get { return current; }
        }
    }

    public class Connectivity
    {
        public bool IsConnected
        {
            get
            {
                try
                {
                    return NetworkInterface.GetAllNetworkInterfaces()
                        .Any(n => n.OperationalStatus == OperationalStatus.Up
                                  || (n.NetworkInterfaceType == NetworkInterfaceType.Loopback
                                      && n.OperationalStatus != OperationalStatus.Down));
                }
                catch (NetworkInformationException)
                {
                    return false;
                }
            }
        }
    }
}
