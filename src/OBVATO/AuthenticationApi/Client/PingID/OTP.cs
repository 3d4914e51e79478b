/*
 * Adds an Otp string to the Payload inherited from PayloadContainer.
 */
using Newtonsoft.Json;

namespace OBVATO.AuthenticationApi.Client.PingID
{
    public class OTP : PayloadContainer
    {
        public string Otp { get; set; }
    }
}
