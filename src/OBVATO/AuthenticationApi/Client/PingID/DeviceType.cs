/*
 * Device-kind string constants whose values use mixed case, not the upper case used elsewhere.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class DeviceType
	{
		public const string Android = "Android";
		public const string iPhone = "iPhone";
		public const string SMS = "SMS";
		public const string Voice = "Voice";
		public const string Email = "Email";

	}
}
