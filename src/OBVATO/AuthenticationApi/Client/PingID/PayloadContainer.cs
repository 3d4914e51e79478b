/*
 * Abstract base that gives OTP and RegistrationToken a shared Payload string.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
	public abstract class PayloadContainer
	{
        public string Payload { get; set; }
    }
}
