using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace OBVATO.Core.Storage
{
    /// <summary>
    /// A PostgreSQL server given by host name (or address) and port.
    /// </summary>
    public class PostgresHostDescriptor : HostDescriptor
    {
        public PostgresHostDescriptor(string host, Int32 port)
        {
            Host = host;
            Port = port;
        }

        public string Host { get; private set; }

        public Int32 Port { get; private set; }

        /// <summary>
        /// The host as an IP address: the host itself when it is one, else its first IPv4 address
        /// from DNS, else the host name unchanged.
        /// </summary>
        public string IpAddress
        {
            get
            {
                IPAddress address;
                if (string.IsNullOrEmpty(Host) || IPAddress.TryParse(Host, out address))
                    return Host;

                try
                {
                    IPAddress found = Dns.GetHostAddresses(Host).FirstOrDefault(x => x.AddressFamily == AddressFamily.InterNetwork);
                    return found != null ? found.ToString() : Host;
                }
                catch (SocketException)
                {
                    return Host;
                }
            }
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}", Host, Port);
        }
    }
}
