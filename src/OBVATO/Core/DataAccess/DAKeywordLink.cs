using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the link of a keyword to an object: one row of its table per object.
    /// </summary>
    internal class DAKeywordLink : DataAccessBase
    {
        public DAKeywordLink(DbStorage storage)
            : base(ListEntity.KeywordLink, storage)
        {
        }
    }
}
