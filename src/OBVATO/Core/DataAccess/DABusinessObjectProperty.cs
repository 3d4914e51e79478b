using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a property value of an object: one row of its table per object.
    /// </summary>
    internal class DABusinessObjectProperty : DataAccessBase
    {
        public DABusinessObjectProperty(DbStorage storage)
            : base(BusinessEntity.BusinessObjectProperty, storage)
        {
        }
    }
}
