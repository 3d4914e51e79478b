/*
 * String constants for authentication levels, with each value matching its constant name letter
 * for letter.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
    public class AuthenticationLevel
    {
        public const string NONE = "NONE";
        public const string MOBILE_PAYLOAD = "MOBILE_PAYLOAD";
        public const string OTP = "OTP";
        public const string PUSH = "PUSH";
    }
}
