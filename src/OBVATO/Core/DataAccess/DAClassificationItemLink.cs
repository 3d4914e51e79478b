using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the link of a classification item to an object: one row of its table per object.
    /// </summary>
    internal class DAClassificationItemLink : DataAccessBase
    {
        public DAClassificationItemLink(DbStorage storage)
            : base(ListEntity.ClassificationItemLink, storage)
        {
        }
    }
}
