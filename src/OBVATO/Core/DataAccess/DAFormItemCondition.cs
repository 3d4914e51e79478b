using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to a condition of a form item: one row of its table per object.
    /// </summary>
    internal class DAFormItemCondition : DataAccessBase
    {
        public DAFormItemCondition(DbStorage storage)
            : base(BusinessEntity.FormItemCondition, storage)
        {
        }
    }
}
