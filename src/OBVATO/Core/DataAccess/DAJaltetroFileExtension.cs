using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a document file extension: one row of its table per object.
    /// </summary>
    internal class DAJaltetroFileExtension : DataAccessBase
    {
        public DAJaltetroFileExtension(DbStorage storage)
            : base(JaltetroEntity.FileExtension, storage)
        {
        }
    }
}
