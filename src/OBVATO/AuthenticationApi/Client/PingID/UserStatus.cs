/*
 * Five user-status string constants, each value identical to its constant name in upper case.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
    public class UserStatus
	{
		public const string ACTIVE = "ACTIVE";
		public const string NOT_ACTIVE = "NOT_ACTIVE";
		public const string SUSPENDED = "SUSPENDED";
		public const string BYPASS = "BYPASS";
		public const string UNKNOWN = "UNKNOWN";
	}
}
