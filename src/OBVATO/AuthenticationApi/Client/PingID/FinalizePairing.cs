/*
 * Carries an OTP string and a device nickname used to finish pairing.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class FinalizePairing
	{
        public string Otp { get; set; }

        public string DeviceNickname { get; set; }
    }
}
