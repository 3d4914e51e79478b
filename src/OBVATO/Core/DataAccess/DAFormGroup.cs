using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a group of form items: one row of its table per object.
    /// </summary>
    internal class DAFormGroup : DataAccessBase
    {
        public DAFormGroup(DbStorage storage)
            : base(BusinessEntity.FormGroup, storage)
        {
        }
    }
}
