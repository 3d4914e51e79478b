/*
 * Plain data object for one device. It holds identifiers, type, fingerprint, name and nickname,
 * role and owning application id, phone, country code and email details, OS and application
 * versions, and bypassed and rooted flags.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
    public class Device
    {
        public string Id { get; set; }
        public string DeviceType { get; set; }
        public string DeviceFingerprint { get; set; }
        public string DeviceName { get; set; }
        public string DeviceNickname { get; set; }
        public string DeviceRole { get; set; }
        /// <summary>
        /// Kept as a raw long with no conversion here, like BypassExpiration.
        /// </summary>
        public long EnrollmentTime { get; set; }
        public string ApplicationId { get; set; }
        public long BypassExpiration { get; set; }
        public bool Bypassed { get; set; }
        public string PhoneNumber { get; set; }
        public string CountryCode { get; set; }
        /// <summary>
        /// A string rather than a bool, so whatever text arrives is kept as is.
        /// </summary>
        public string PushEnabled { get; set; }
        public string OsVersion { get; set; }
        public string ApplicationVersion { get; set; }
        public string EmailAddress { get; set; }
        public bool Rooted { get; set; }
    }
}
