/*
 * Reads and writes named claims on an identity. CustomClaim holds the claim type names, and each
 * extension method casts the IIdentity to ClaimsIdentity, so any other identity type throws
 * InvalidCastException.
 */
using System.Collections.Generic;
using System.Security.Claims;
using System.Security.Principal;

namespace OBVATO.WebAPI.Core
{
    public class CustomClaim
    {
        public static string UserName = "UserName";
        public static string PartnerEntityID = "PartnerEntityID";
        public static string InternalID = "InternalID";
        public static string Entity = "Entity";
        public static string ContextToken = "ContextToken";
        public static string AppKey = "AppKey";
        public static string HasMultipleEntities = "HasMultipleEntities";
    }

    public static class IdentityExtensions
    {
        public static string GetUsername(this IIdentity identity)
        {
            return TryGetClaimValue(identity, CustomClaim.UserName);
        }

        public static string GetPartnerEntityID(this IIdentity identity)
        {
            return TryGetClaimValue(identity, CustomClaim.PartnerEntityID);
        }

        public static string GetCurrentEntity(this IIdentity identity)
        {
            return TryGetClaimValue(identity, CustomClaim.Entity);
        }

        public static string GetCurrentContextToken(this IIdentity identity)
        {
            return TryGetClaimValue(identity, CustomClaim.ContextToken);
        }

        /// <summary>
        /// Claims sharing a type collapse to one entry, with the value of the last claim enumerated
        /// winning.
        /// </summary>
        public static Dictionary<string, string> GetClaimsDictionary(this IIdentity identity)
        {
            Dictionary<string,string> retVal = new Dictionary<string, string>();
            ClaimsIdentity claimsIdentity = (ClaimsIdentity)identity;
            foreach (Claim claim in claimsIdentity.Claims)
            {
                retVal[claim.Type] = claim.Value;
            }
            return retVal;
        }


        /// <summary>
        /// FindFirst returns the first claim of that type, so with duplicates the later values are
        /// ignored; a missing claim yields null rather than an exception.
        /// </summary>
        private static string TryGetClaimValue(IIdentity identity, string claimName)
        {
            ClaimsIdentity claimsIdentity = (ClaimsIdentity)identity;
            Claim foundClaim = claimsIdentity.FindFirst(claimName);
            if (foundClaim != null)
                return foundClaim.Value;
            return null;
        }

        /// <summary>
        /// Only the first matching claim is removed before the new one is added, so one existing
        /// claim of that type is replaced while any further duplicates stay; a null value throws
        /// from the Claim constructor.
        /// </summary>
        public static void TrySetClaimValue(this IIdentity identity, string claimName, string value)
        {
            ClaimsIdentity claimsIdentity = (ClaimsIdentity)identity;
            Claim foundClaim = claimsIdentity.FindFirst(claimName);
            if (foundClaim != null)
            {
                claimsIdentity.RemoveClaim(foundClaim);
            }
            claimsIdentity.AddClaim(new Claim(claimName, value));
        }
    }
}
