/*
 * Builds one matter's aging group from that matter's transaction aging rows. The matter details
 * come from the first row, the rows are kept sorted by date and then by transaction id, and the
 * buckets are the sums over all rows. The Matter-prefixed properties flatten the matter details
 * for report binding and throw if Matter is null.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpMatterAgingItem : RpAmountAgingItem
    {
        public RpMatterAgingItem(IEnumerable<RpTransAgingItem> items)
        {
            // First() throws on an empty sequence, so callers must pass at least one row; every
            // row is expected to share the first row's matter, whose details are the only ones
            // kept.
            Matter = items.First().Matter;
            // Rows with the same date are ordered by transaction id; rows with no date sort before
            // any dated row.
            AgingItems = items.OrderBy(y => y.TransDate).ThenBy(x => x.TransId).ToList();
            // The sums use the unsorted input; the order does not change the totals.
            AssignSums(items);
        }

        public List<RpTransAgingItem> AgingItems { get; set; }

        internal RpMatterInfos Matter { get; set; }

        public int MatterMatterId => Matter.MatterId;

        public string MatterMatterNumber => Matter.MatterNumber;

        public System.DateTime? MatterOpenDate => Matter.OpenDate;

        public System.DateTime? MatterEndDate => Matter.EndDate;

        public int MatterClientId => Matter.ClientId;

        public string MatterClientName => Matter.ClientName;

        public string MatterClientNumber => Matter.ClientNumber;

        public string MatterClientPhone => Matter.ClientPhone;

        public int MatterERDId => Matter.ERDId;

        public string MatterERDName => Matter.ERDName;

        public int MatterERCId => Matter.ERCId;

        public string MatterERCName => Matter.ERCName;

        public string MatterMatterDescription => Matter.MatterDescription;

        public string MatterMatterType => Matter.MatterType;

        public string MatterPriceMode => Matter.PriceMode;

        public int MatterPriceModeSystemId => Matter.PriceModeSystemId;

        public decimal MatterFlatRateAmount => Matter.FlatRateAmount;

        /// <summary>
        /// The matter's notes list is returned as it is, not copied.
        /// </summary>
        public List<RpNoteRow> MatterNotes => Matter.Notes;

        public string MatterMatterState => Matter.MatterState;

        public int MatterInfoBureauId => Matter.InfoBureauId;

        public string MatterInfoBureauIdentifiant => Matter.InfoBureauIdentifiant;
    }
}
