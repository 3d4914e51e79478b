/*
 * Holds a pairing key's id, pairing data and status, each as a plain string.
 */
using System.Runtime.CompilerServices;

namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class PairingKey
	{
        public string Id { get; set; }
        public string PairingData { get; set; }
        public string Status { get; set; }
    }
}
