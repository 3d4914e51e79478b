using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a document folder: one row of its table per object.
    /// </summary>
    internal class DAJaltetroFolder : DataAccessBase
    {
        public DAJaltetroFolder(DbStorage storage)
            : base(JaltetroEntity.JaltetroFolder, storage)
        {
        }
    }
}
