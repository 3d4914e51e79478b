/*
 * Two pairing-state string constants, each equal to its own name.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class PairingStatus
	{
		public const string NOT_CLAIMED = "NOT_CLAIMED";
		public const string USED = "USED";
	}
}
