/*
 * Settable data for pairing by email: id, automatic-pairing flag, nickname, device type, locale,
 * type and recipient. Here EmailParameters is a string.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class EmailPairing
	{
        public string Id { get; set; }
        public bool AutomaticPairing { get; set; }
        public string DeviceNickname { get; set; }
        public string DeviceType { get; set; }
        public string Locale { get; set; }
        public string Type { get; set; }
        public string Recipient { get; set; }
        public string EmailParameters { get; set; }
    }
}
