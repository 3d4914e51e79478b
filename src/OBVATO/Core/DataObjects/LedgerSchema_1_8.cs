using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Version 1.8 of the "ledger" schema, after 1.7. Its tables and script come from
    /// DALedgerSchema_1_8.
    /// </summary>
    public sealed class LedgerSchema_1_8 : Schema
    {
        public const string c_name = "ledger";

        public LedgerSchema_1_8()
            : base(c_name)
        {
            AddParent("LedgerSchema_1_7");
        }

        internal override DASchema GetDataAccessInstance(DbStorage storage)
        {
            return new DALedgerSchema_1_8(storage);
        }
    }
}
