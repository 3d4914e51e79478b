using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to an accountant of an organisation: one row of its table per object.
    /// </summary>
    internal class DAAccountant : DataAccessBase
    {
        public DAAccountant(DbStorage storage)
            : base(CorporateEntities.Accountant, storage)
        {
        }
    }
}
