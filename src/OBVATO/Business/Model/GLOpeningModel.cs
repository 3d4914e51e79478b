using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits the opening balances of the general ledger: the one transaction of type
    /// GL_OpeningBalance, dated at the conversion date (BTGL.GetOpeningBalanceTransaction).
    /// </summary>
    public class GLOpeningModel : TransactionModel
    {
        public GLOpeningModel(GLTransaction transaction) : base(transaction)
        {
        }

        /// <summary>
        /// The opening balances stay open to changes, whatever period was closed since the
        /// conversion, until they are archived, reconciled or locked by a tax report.
        /// </summary>
        public override bool CanEdit
        {
            get
            {
                GLTransaction transaction = GetTransaction();
                if (transaction == null)
                    return false;
                if (transaction.IsNew)
                    return true;
                return !transaction.Archived && !BTGL.TransactionIsConcilied(transaction) && !BTGL.TransactionIsLockedByTaxReport(transaction);
            }
        }
    }
}
