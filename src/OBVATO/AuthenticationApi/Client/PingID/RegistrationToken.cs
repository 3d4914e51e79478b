/*
 * Adds an id, a pairing-key string and an ignore-validation flag to the inherited Payload.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class RegistrationToken : PayloadContainer
	{
        public string Id { get; set; }
        public string PairingKey { get; set; }
        public bool IgnoreValidation { get; set; }
    }
}
