/*
 * Extends Authentication with a locale, an email configuration type, and email parameters as an
 * untyped object.
 */
using Newtonsoft.Json;

namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class EmailAuthentication : Authentication
	{
        public string Locale { get; set; }
        public string EmailConfigurationType { get; set; }

        public object EmailParameters { get; set; }
    }
}
