using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a keyword: one row of its table per object.
    /// </summary>
    internal class DAKeyword : DataAccessBase
    {
        public DAKeyword(DbStorage storage)
            : base(ListEntity.Keyword, storage)
        {
        }
    }
}
