/*
 * Builds an actor's aging entry from that actor's transaction aging rows. It splits the rows into
 * one RpMatterAgingItem per matter and sets its own bucket totals to the sum over all rows. The
 * actor identity properties are not set here and are left for the caller.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpActorAgingItem : RpAmountAgingItem
    {
        public RpActorAgingItem(IEnumerable<RpTransAgingItem> items)
        {
            MatterItems = new List<RpMatterAgingItem>();

            // OfType drops null rows; sorting by matter number before GroupBy makes the matter
            // groups come out in matter-number order, because GroupBy keeps the order in which
            // each key first appears.
            foreach (var matterGroup in items.OfType<RpTransAgingItem>().OrderBy(x => x.MatterMatterNumber).GroupBy(x => x.MatterMatterId))
            {
                MatterItems.Add(new RpMatterAgingItem(matterGroup));
            }

            // The actor totals are summed from all transaction rows directly, not from the matter
            // subtotals, which gives the same amounts.
            AssignSums(items);
        }

        public List<RpMatterAgingItem> MatterItems { get; set; }

        public int ActorId { get; set; }

        public string ActorName { get; set; }

        public string ActorNumber { get; set; }

        public string ActorPhone { get; set; }
    }
}
