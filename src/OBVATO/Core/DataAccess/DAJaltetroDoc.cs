using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a document: one row of its table per object.
    /// </summary>
    internal class DAJaltetroDoc : DataAccessBase
    {
        public DAJaltetroDoc(DbStorage storage)
            : base(JaltetroEntity.JaltetroDoc, storage)
        {
        }
    }
}
