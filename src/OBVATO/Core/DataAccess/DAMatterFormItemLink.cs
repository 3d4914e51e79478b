using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the answer of a matter form to a form item: one row of its table per object.
    /// </summary>
    internal class DAMatterFormItemLink : DataAccessBase
    {
        public DAMatterFormItemLink(DbStorage storage)
            : base(BusinessEntity.MatterFormItemLink, storage)
        {
        }
    }
}
