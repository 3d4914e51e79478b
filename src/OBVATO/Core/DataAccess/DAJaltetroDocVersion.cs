using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a version of a document: one row of its table per object.
    /// </summary>
    internal class DAJaltetroDocVersion : DataAccessBase
    {
        public DAJaltetroDocVersion(DbStorage storage)
            : base(JaltetroEntity.JaltetroDocVersion, storage)
        {
        }
    }
}
