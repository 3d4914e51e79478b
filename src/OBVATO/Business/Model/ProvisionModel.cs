using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edits a provision for a doubtful receivable of a matter (a client transaction of type
    /// Provision): its amount moves between the receivable and the provision accounts.
    /// </summary>
    public class ProvisionModel : ChargeTransactionModel
    {
        public ProvisionModel(SubLedgerTransaction provision)
            : base(provision)
        {
        }
    }
}
