/*
 * Builds a technical actor aging entry that also breaks down its matter rows by client. The base
 * constructor first processes all matter rows; then the rows are grouped by client id, and each
 * group becomes an RpTecActorSumMatterAgingItem labelled with the client details of its first row.
 * The parameterless constructor leaves Clients null.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpTecActorClientMatterAgingItem : RpTecActorAgingItem
    {
        public RpTecActorClientMatterAgingItem()
        {
        }

        public RpTecActorClientMatterAgingItem(IEnumerable<RpTecMatterAgingItem> agingItems)
            : base(agingItems)
        {
            Clients = new List<RpTecActorAgingItem>();

            // Sorting by client number before GroupBy puts the client entries in client-number
            // order, since groups keep the order in which each key first appears.
            foreach (var items in agingItems.OrderBy(x => x.MatterClientNumber).GroupBy(x => x.MatterClientId))
            {
                var actorItem = new RpTecActorSumMatterAgingItem(items);

                // A group is never empty, so First() is safe here; its client fields label the
                // whole group.
                var mnt = items.First();
                actorItem.ActorId = mnt.MatterClientId;
                actorItem.ActorName = mnt.MatterClientName;
                actorItem.ActorNumber = mnt.MatterClientNumber;
                actorItem.ActorPhone = mnt.MatterClientPhone;

                Clients.Add(actorItem);
            }
        }

        public List<RpTecActorAgingItem> Clients { get; set; }
    }
}
