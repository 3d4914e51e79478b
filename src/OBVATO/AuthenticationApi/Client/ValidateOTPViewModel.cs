/*
 * Carries an OTP, an authentication id and a mobile payload as strings.
 */
namespace OBVATO.AuthenticationApi.Client
{
    public class ValidateOTPViewModel
    {
        public string OTP { get; set; }
        public string AuthenticationId { get; set; }
        public string MobilePayload { get; set; }
    }
}
