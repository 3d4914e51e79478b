/*
 * Groups an Authentication object with an extended-claims key and an email address into one
 * settable result object.
 */
using OBVATO.AuthenticationApi.Client.PingID;

namespace OBVATO.AuthenticationApi.Client
{
    public class AuthenticationResultViewModel
    {
        public Authentication Authentication { get; set; }

        public string ExtendedClaimsKey { get; set; }

        public string EmailAddress { get; set; }   
    }
}
