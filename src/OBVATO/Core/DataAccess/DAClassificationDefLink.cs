using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the link of a classification definition to a class of objects: one row of its table per object.
    /// </summary>
    internal class DAClassificationDefLink : DataAccessBase
    {
        public DAClassificationDefLink(DbStorage storage)
            : base(ListEntity.ClassificationDefLink, storage)
        {
        }
    }
}
