using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a property definition of a class of objects: one row of its table per object.
    /// </summary>
    internal class DABusinessObjectPropertyDef : DataAccessBase
    {
        public DABusinessObjectPropertyDef(DbStorage storage)
            : base(BusinessEntity.BusinessObjectPropertyDef, storage)
        {
        }
    }
}
