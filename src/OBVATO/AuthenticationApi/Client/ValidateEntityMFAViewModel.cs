/*
 * Pairs an MFA flag with an extended-claims key string.
 */
namespace OBVATO.AuthenticationApi.Client
{
    public class ValidateEntityMFAViewModel
    {
        public bool IsMFA { get; set; }

        public string ExtendedClaimsKey { get; set; }
    }
}
