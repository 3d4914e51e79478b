using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a user of a document: one row of its table per object.
    /// </summary>
    internal class DAJaltetroDocUser : DataAccessBase
    {
        public DAJaltetroDocUser(DbStorage storage)
            : base(JaltetroEntity.JaltetroDocUser, storage)
        {
        }
    }
}
