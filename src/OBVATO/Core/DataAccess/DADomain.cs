using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// A domain is kept on the server as a group role named after it; its members are the roles
    /// "DOMAIN\name" granted to it.
    /// </summary>
    internal class DADomain : DAGroup
    {
        public DADomain(DbStorage storage) : base(storage)
        {
        }
    }
}
