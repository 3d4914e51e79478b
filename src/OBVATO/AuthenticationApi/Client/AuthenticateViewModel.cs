/*
 * Holds three strings, the device type, mobile payload and device id, as one settable data object.
 */
namespace OBVATO.AuthenticationApi.Client
{
    public class AuthenticateViewModel
    {
        public string DeviceType { get; set; }
        public string MobilePayload { get; set; }
        public string DeviceId { get; set; }
    }
}
