using System.Net;

namespace OBVATO.Utilities.Helpers
{
    /// <summary>
    /// Enables the TLS protocols for the web calls of the program (ServicePointManager), keeping
    /// those already enabled. Called first thing at a program's start.
    /// </summary>
    public static class SecurityProtocolsInitialiser
    {
        public static void Initialize()
        {
            ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }
    }
}
