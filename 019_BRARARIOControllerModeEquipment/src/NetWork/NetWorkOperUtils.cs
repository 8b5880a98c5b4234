using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace BRARARIO.ControllerMode.NetWork
{
    public static class NetWorkOperUtils
    {
        /// <summary>
        /// The IPv4 addresses of this computer's network interfaces.
        /// </summary>
        public static List<string> GetLocalIpV4List()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .SelectMany(nic => nic.GetIPProperties().UnicastAddresses)
                .Where(address => address.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(address => address.Address.ToString())
                .ToList();
        }

        /// <summary>
        /// The network interface of that name; null when there is none.
        /// </summary>
        public static NetworkInterface GetNetWorkInterface(string name)
        {
            return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(nic => nic.Name == name);
        }
    }
}
