/*
 * Builds payors for lazy references and collections. By id, it reads the payor and returns null on
 * any load status but success, so callers must handle null. From attributes, it wraps values
 * already read, with no storage access.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class SubLedgerTransactionPayorCreator : Singleton<SubLedgerTransactionPayorCreator>, IBusinessObjectCreator<SubLedgerTransactionPayor>
    {
        /// <summary>
        /// The payor read by id; null when it cannot be read.
        /// </summary>
        public SubLedgerTransactionPayor Create(int id, Context context)
        {
            SubLedgerTransactionPayor item = new SubLedgerTransactionPayor(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public SubLedgerTransactionPayor Create(JCAttributeCollection attributes, Context context)
        {
            return new SubLedgerTransactionPayor(attributes, context);
        }
    }
}
