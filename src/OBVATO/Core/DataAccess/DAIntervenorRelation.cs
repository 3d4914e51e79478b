using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a relation between two intervenors of a matter: one row of its table per object.
    /// </summary>
    internal class DAIntervenorRelation : DataAccessBase
    {
        public DAIntervenorRelation(DbStorage storage)
            : base(MatterEntity.IntervenorRelation, storage)
        {
        }
    }
}
