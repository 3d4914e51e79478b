using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Reporting
{
    /// <summary>
    /// The trust advances of one matter of an invoice: what was advanced and what was used to
    /// settle invoices (the builder fills both).
    /// </summary>
    public class RpTrustByMatter
    {
        public RpTrustByMatter()
        {
        }

        public RpTrustByMatter(int matterId, Context context)
        {
            MatterId = matterId;
            Matter matter = matterId != 0 && context != null ? Singleton<MatterCreator>.Instance.Create(matterId, context) : null;
            if (matter != null)
            {
                MatterNumber = matter.Number;
                MatterDescription = matter.Description;
            }
        }

        public int MatterId { get; set; }
        public string MatterNumber { get; set; }
        public string MatterDescription { get; set; }
        public decimal AdvanceFee { get; set; }
        public decimal AdvanceSettlement { get; set; }

        public decimal Balance
        {
            get { return AdvanceFee - AdvanceSettlement; }
        }
    }
}
