using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access for the old object history (audit.business_object_history).
    /// </summary>
    internal class DABusinessObjectHistory : DataAccessBase
    {
        public DABusinessObjectHistory(DbStorage storage) : base(AuditEntity.BusinessObjectHistory, storage) { }
    }
}
