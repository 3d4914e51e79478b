using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a form: one row of its table per object.
    /// </summary>
    internal class DAForm : DataAccessBase
    {
        public DAForm(DbStorage storage)
            : base(BusinessEntity.Form, storage)
        {
        }
    }
}
