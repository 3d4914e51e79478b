namespace OBVATO.AuthenticationApi.Client.PingID
{
    /// <summary>
    /// An authentication started with the multi-factor service: its id, sent back to validate the
    /// one-time code, and its status (an AuthenticationStatus value such as "OTP" or "LOCKED").
    /// SmsAuthentication, VoiceAuthentication and EmailAuthentication add their channel's fields.
    /// </summary>
    public class Authentication
    {
        public string Id { get; set; }
        public string Status { get; set; }
    }
}
