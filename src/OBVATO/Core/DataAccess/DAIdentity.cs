using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Base of the data access to the server's roles (users, groups, domains). A role is named by
    /// its identifier: "DOMAIN\name" for a member of a domain, the bare name without a domain, and
    /// the domain name alone for the domain itself ("DOMAIN\").
    /// </summary>
    internal abstract class DAIdentity
    {
        internal const string c_domainSeparator = "\\";

        protected DbStorage m_storage;

        protected DAIdentity(DbStorage storage)
        {
            m_storage = storage;
        }

        /// <summary>
        /// The role name of an identity.
        /// </summary>
        internal static string GetIdentifier(Identity identity)
        {
            if (string.IsNullOrEmpty(identity.DomainName))
                return identity.Name;

            return GetIdentifier(identity.DomainName + c_domainSeparator + identity.Name);
        }

        /// <summary>
        /// The role name of a "DOMAIN\name" string: unchanged, or the domain alone when the name
        /// part is empty.
        /// </summary>
        internal static string GetIdentifier(string name)
        {
            if (name != null && name.EndsWith(c_domainSeparator))
                return name.Substring(0, name.Length - c_domainSeparator.Length);

            return name;
        }

        /// <summary>
        /// The name part of a role name, without its domain.
        /// </summary>
        internal static string GetName(string identifier)
        {
            int separator = identifier.LastIndexOf(c_domainSeparator);
            return separator < 0 ? identifier : identifier.Substring(separator + c_domainSeparator.Length);
        }
    }
}
