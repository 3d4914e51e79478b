using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a classification definition: one row of its table per object.
    /// </summary>
    internal class DAClassificationDef : DataAccessBase
    {
        public DAClassificationDef(DbStorage storage)
            : base(ListEntity.ClassificationDef, storage)
        {
        }
    }
}
