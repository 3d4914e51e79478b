using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an entry of the history (audit) of a business object: one row of its table per object.
    /// </summary>
    internal class DABusinessObjectLogging : DataAccessBase
    {
        public DABusinessObjectLogging(DbStorage storage)
            : base(AuditEntity.BusinessObjectLogging, storage)
        {
        }
    }
}
