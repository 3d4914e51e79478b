/*
 * String constants for detail-level error codes, the text a PingIDErrorDetails entry carries in
 * its Code. Values are compared as exact strings, and each repeats its constant name. Several of
 * these texts also appear in other constant classes here. A matching value alone does not show
 * which field it was read from, so check whether it came from a detail entry or a top-level code.
 * The constants are listed alphabetically, and that order does not affect any value.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
    public class PingIDErrorDetailLevelCodes
    {
        public const string APPLICATION_DISABLED = "APPLICATION_DISABLED";
        public const string APPLICATION_SHARED_WITH_NON_EXIST_ID = "APPLICATION_SHARED_WITH_NON_EXIST_ID";
        /// <summary>
        /// Same text as AuthenticationStatus.CANCELED, but the two constants are separate and not
        /// linked.
        /// </summary>
        public const string CANCELED = "CANCELED";
        public const string CLAIMED = "CLAIMED";
        /// <summary>
        /// Same text as Reason.DEVICE_BLOCKED, just as DEVICE_ROOTED below matches
        /// Reason.DEVICE_ROOTED.
        /// </summary>
        public const string DEVICE_BLOCKED = "DEVICE_BLOCKED";
        public const string DEVICE_IGNORED = "DEVICE_IGNORED";
        public const string DEVICE_ROOTED = "DEVICE_ROOTED";
        public const string EMAIL_NOT_ENABLED = "EMAIL_NOT_ENABLED";
        public const string EMPTY_VALUE = "EMPTY_VALUE";
        public const string FCM_FAIL_TO_CONNECT = "FCM_FAIL_TO_CONNECT";
        public const string INVALID_ACCOUNT = "INVALID_ACCOUNT";
        public const string INVALID_PATTERN = "INVALID_PATTERN";
        /// <summary>
        /// Production and sandbox certificate codes come in parallel pairs, with invalid, expired
        /// and fail-to-connect variants for each.
        /// </summary>
        public const string INVALID_PRODUCTION_CERTIFICATE = "INVALID_PRODUCTION_CERTIFICATE";
        public const string INVALID_SANDBOX_CERTIFICATE = "INVALID_SANDBOX_CERTIFICATE";
        public const string INVALID_USER_STATUS = "INVALID_USER_STATUS";
        public const string INVALID_VALUE = "INVALID_VALUE";
        public const string NO_MOBILE_ACTIVE_DEVICES = "NO_MOBILE_ACTIVE_DEVICES";
        /// <summary>
        /// PingIDErrorTopLevelCodes has the same NOT_FOUND text, so read it together with the field
        /// it came from.
        /// </summary>
        public const string NOT_FOUND = "NOT_FOUND";
        public const string OUT_OF_RANGE = "OUT_OF_RANGE";
        public const string PRODUCTION_CERTIFICATE_EXPIRED = "PRODUCTION_CERTIFICATE_EXPIRED";
        public const string PRODUCTION_CERTIFICATE_FAIL_TO_CONNECT = "PRODUCTION_CERTIFICATE_FAIL_TO_CONNECT";
        public const string REQUIRED_VALUE = "REQUIRED_VALUE";
        public const string RESOURCE_ALREADY_EXISTS = "RESOURCE_ALREADY_EXISTS";
        public const string RESOURCE_IN_USE = "RESOURCE_IN_USE";
        public const string RETRY_LIMIT_EXCEEDED = "RETRY_LIMIT_EXCEEDED";
        public const string SANDBOX_CERTIFICATE_EXPIRED = "SANDBOX_CERTIFICATE_EXPIRED";
        public const string SANDBOX_CERTIFICATE_FAIL_TO_CONNECT = "SANDBOX_CERTIFICATE_FAIL_TO_CONNECT";
        public const string SERVICE_ERROR = "SERVICE_ERROR";
        public const string SIZE_LIMIT_EXCEEDED = "SIZE_LIMIT_EXCEEDED";
        /// <summary>
        /// Email, SMS and voice each have a not-enabled code. SMS and voice also have quota codes,
        /// and SMS_VOICE_SUSPENDED covers both.
        /// </summary>
        public const string SMS_NOT_ENABLED = "SMS_NOT_ENABLED";
        public const string SMS_QUOTA_EXCEEDED = "SMS_QUOTA_EXCEEDED";
        public const string SMS_VOICE_SUSPENDED = "SMS_VOICE_SUSPENDED";
        public const string UNINSTALLED_APPLICATION = "UNINSTALLED_APPLICATION";
        public const string UNIQUE_VALUE_REQUIRED = "UNIQUE_VALUE_REQUIRED";
        public const string USER_DISABLED = "USER_DISABLED";
        public const string USER_NOT_ACTIVE = "USER_NOT_ACTIVE";
        public const string VOICE_NOT_ENABLED = "VOICE_NOT_ENABLED";
        public const string VOICE_QUOTA_EXCEEDED = "VOICE_QUOTA_EXCEEDED";
    }
}
