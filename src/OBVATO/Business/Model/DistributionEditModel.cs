using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits the split of a client invoice's fees between the actors who billed them (the
    /// invoice's Distribution), shown by DistributionEditView.
    /// </summary>
    public class DistributionEditModel : BusinessObjectModel
    {
        private DistributionCollectionModel m_Distributions;

        public DistributionEditModel(ClientTransaction transaction) : base(transaction)
        {
        }

        public ClientTransaction Transaction
        {
            get { return Data as ClientTransaction; }
        }

        /// <summary>
        /// The split can be changed while the invoice itself can (BTSubLedgerTransaction.CanEditTransaction).
        /// </summary>
        public bool CanEdit
        {
            get { return Transaction != null && BTSubLedgerTransaction.CanEditTransaction(Transaction); }
        }

        /// <summary>
        /// One line an actor; each line's ratio is taken against all the invoice's fees.
        /// </summary>
        public DistributionCollectionModel Distributions
        {
            get
            {
                if (m_Distributions == null && Transaction != null)
                {
                    m_Distributions = new DistributionCollectionModel(Transaction.Distribution, Transaction.AllFees);
                }
                return m_Distributions;
            }
        }

        protected override void DetachData()
        {
            base.DetachData();
            m_Distributions = null;
        }
    }
}
