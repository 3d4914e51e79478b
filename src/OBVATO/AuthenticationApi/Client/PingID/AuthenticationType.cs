/*
 * String constants for authentication types. Each value repeats its constant name exactly,
 * spelling included. Renaming a constant without keeping its string changes the text that is
 * compared or sent. The fingerprint entries form a family with permissive, restrictive,
 * hard-restrictive and no-fallback variants.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
    public class AuthenticationType
    {
        public const string CONFIRM = "CONFIRM";
        public const string AUTHENTICATE = "AUTHENTICATE";
        public const string USER_DEFINED = "USER_DEFINED";
        public const string FINGERPRINT_PERMISSIVE = "FINGERPRINT_PERMISSIVE";
        public const string FINGERPRINT_RESTRICTIVE = "FINGERPRINT_RESTRICTIVE";
        public const string FINGERPRINT_HARD_RESTRICTIVE = "FINGERPRINT_HARD_RESTRICTIVE";
        public const string OTP = "OTP";
        public const string SWIPE = "SWIPE";
        public const string SILENT_AUTHENTICATE = "SILENT_AUTHENTICATE";
        public const string FINGERPRINT_RESTRICTEIVE_HARD_NO_FALLBACK = "FINGERPRINT_RESTRICTEIVE_HARD_NO_FALLBACK";
    }
}
