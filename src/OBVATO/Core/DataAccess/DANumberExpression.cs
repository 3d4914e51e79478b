using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a number expression: one row of its table per object.
    /// </summary>
    internal class DANumberExpression : DataAccessBase
    {
        public DANumberExpression(DbStorage storage)
            : base(BaseEntity.NumberExpression, storage)
        {
        }
    }
}
