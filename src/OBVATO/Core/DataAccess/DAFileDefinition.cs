using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the definition of a publishable file: one row of its table per object.
    /// </summary>
    internal class DAFileDefinition : DataAccessBase
    {
        public DAFileDefinition(DbStorage storage)
            : base(PublishingEntity.FileDefinition, storage)
        {
        }
    }
}
