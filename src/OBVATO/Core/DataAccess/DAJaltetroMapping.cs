using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a document mapping: one row of its table per object.
    /// </summary>
    internal class DAJaltetroMapping : DataAccessBase
    {
        public DAJaltetroMapping(DbStorage storage)
            : base(JaltetroEntity.JaltetroMapping, storage)
        {
        }
    }
}
