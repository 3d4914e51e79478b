/*
 * Reason string constants. DEVICE_BLOCKED and DEVICE_ROOTED repeat detail-level error texts, so
 * compare them in their own field.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
    public class Reason
    {
        public const string DENIED_BY_USER = "DENIED_BY_USER";
        public const string BLOCKED_BY_USER = "BLOCKED_BY_USER";
        public const string CANCELED_BY_USER = "CANCELED_BY_USER";
        public const string DEVICE_BLOCKED = "DEVICE_BLOCKED";
        public const string DEVICE_ROOTED = "DEVICE_ROOTED";
    }
}
