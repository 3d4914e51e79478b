/*
 * Extends an actor row with a per-client breakdown. The base constructor sums every matter, and
 * then one child row is built for each client from that client's matters alone.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Résumé de comptabilité âgée d'un client
    /// </summary>
    public class RpTecActorClientAgingItem : RpTecActorAgingItem
    {
        /// <summary>
        /// Clients stays null here.
        /// </summary>
        public RpTecActorClientAgingItem()
        {
        }

        public RpTecActorClientAgingItem(IEnumerable<RpTecMatterAgingItem> agingItems) : base(agingItems)
        {
            this.Clients = new List<RpTecActorAgingItem>();
            // GroupBy keeps groups in order of first appearance, so sorting first leaves Clients
            // ordered by client number. Grouping uses the id, so two ids that share a number stay
            // separate rows.
            var group = agingItems.OrderBy(x => x.MatterClientNumber).GroupBy(x => x.MatterClientId);
            foreach (var item in group)
            {
                var clientActorAging = new RpTecActorAgingItem(item);
                // A group is never empty, and its first matter supplies the client's display
                // fields.
                var matter = item.First();

                clientActorAging.ActorId = matter.MatterClientId;
                clientActorAging.ActorName = matter.MatterClientName;
                clientActorAging.ActorNumber = matter.MatterClientNumber;
                clientActorAging.ActorPhone = matter.MatterClientPhone;

                this.Clients.Add(clientActorAging);
            }
        }

        public List<RpTecActorAgingItem> Clients { get; set; }
    }
}
