using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a stenography entry: one row of its table per object.
    /// </summary>
    internal class DAStenography : DataAccessBase
    {
        public DAStenography(DbStorage storage)
            : base(BusinessEntity.Stenography, storage)
        {
        }
    }
}
