/*
 * Extends Authentication with voice settings: locale, message, vendor, voice and parameters.
 * VoiceParameters is a string, while EmailAuthentication keeps its parameters as an object.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class VoiceAuthentication : Authentication
	{
        public string Locale { get; set; }
        public string VoiceMessage { get; set; }
        public string VoiceVendor { get; set; }
        public string Voice { get; set; }
        public string VoiceParameters { get; set; }
    }
}
