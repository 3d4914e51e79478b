using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a form filled for a matter: one row of its table per object.
    /// </summary>
    internal class DAMatterForm : DataAccessBase
    {
        public DAMatterForm(DbStorage storage)
            : base(BusinessEntity.MatterForm, storage)
        {
        }
    }
}
