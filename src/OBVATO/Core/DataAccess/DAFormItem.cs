using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an item (question) of a form: one row of its table per object.
    /// </summary>
    internal class DAFormItem : DataAccessBase
    {
        public DAFormItem(DbStorage storage)
            : base(BusinessEntity.FormItem, storage)
        {
        }
    }
}
