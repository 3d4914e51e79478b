/*
 * Extends Authentication with SMS message text and sender, both plain strings.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class SmsAuthentication : Authentication
	{
        public string SmsMessage { get; set; }
        public string SmsSender { get; set; }
    }
}
