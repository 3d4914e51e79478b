/*
 * String constants for authentication status values. They are held as plain text, so a received
 * status matches only when the strings are identical.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
    public class AuthenticationStatus
    {
        public const string OTP = "OTP";
        public const string REJECTED = "REJECTED";
        public const string APPROVED = "APPROVED";
        public const string IN_PROGRESS = "IN_PROGRESS";
        public const string TIMEOUT = "TIMEOUT";
        public const string LOCKED = "LOCKED";
        public const string OTP_IS_BLOCKED = "OTP_IS_BLOCKED";
        public const string INVALID_OTP = "INVALID_OTP";
        /// <summary>
        /// Unlike the other constants here, this value is not the constant's name: FAILED_OTP holds
        /// "FAILED". Compare through the constant, not the name.
        /// </summary>
        public const string FAILED_OTP = "FAILED";
        public const string CANCELED = "CANCELED";
        public const string SELECT_DEVICE = "SELECT_DEVICE";
        public const string IGNORED_DEVICE = "IGNORED_DEVICE";
        public const string BYPASSED_DEVICE = "BYPASSED_DEVICE";
    }
}
