using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Data access to the bank information of an organisation: one row of its table per object.
    /// </summary>
    internal class DABankInfo : DataAccessBase
    {
        public DABankInfo(DbStorage storage)
            : base(CorporateEntities.BankInfo, storage)
        {
        }
    }
}
