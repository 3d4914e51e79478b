using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the link of a form item to its form or group: one row of its table per object.
    /// </summary>
    internal class DAFormItemLink : DataAccessBase
    {
        public DAFormItemLink(DbStorage storage)
            : base(BusinessEntity.FormItemLink, storage)
        {
        }
    }
}
