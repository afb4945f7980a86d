using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace ValsaVik.Snmp.Persistor.Core.Extensions
{
    internal static class HostExtensions
    {
        /// <summary>
        /// A dotted address as it is; a host name resolved to its first IPv4 address.
        /// </summary>
        internal static IPAddress ToIpAddress(this string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host, out address))
            {
                return address;
            }

            return Dns.GetHostAddresses(host).First(candidate => candidate.AddressFamily == AddressFamily.InterNetwork);
        }
    }
}
