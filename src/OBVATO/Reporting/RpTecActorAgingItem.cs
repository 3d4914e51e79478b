/*
 * Holds one actor's aging row: ten bucket amounts, AgingTotal, CAR, and the actor's id, name,
 * number and phone. The collection constructor rolls matter rows up into this row by summing each
 * amount. It leaves the actor fields unset, so the caller assigns them, as
 * RpTecActorClientAgingItem does for its client rows. AgingIsEmpty reports whether all ten buckets
 * count as zero under AmountIsZero.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Résumé de comptabilité âgée d'un acteur
    /// </summary>
    public class RpTecActorAgingItem
    {
        /// <summary>
        /// Every amount stays at zero and the actor fields stay null.
        /// </summary>
        public RpTecActorAgingItem()
        {
        }

        /// <summary>
        /// The input is enumerated once for each of the twelve sums, so a lazy query is evaluated
        /// twelve times. An empty input gives all zeros, and a null input throws.
        /// </summary>
        public RpTecActorAgingItem(IEnumerable<RpTecMatterAgingItem> agingItems)
        {
            this.Aging_0 = agingItems.Sum(x => x.Aging_0);
            this.Aging_1 = agingItems.Sum(x => x.Aging_1);
            this.Aging_2 = agingItems.Sum(x => x.Aging_2);
            this.Aging_3 = agingItems.Sum(x => x.Aging_3);
            this.Aging_4 = agingItems.Sum(x => x.Aging_4);
            this.Aging_5 = agingItems.Sum(x => x.Aging_5);
            this.Aging_6 = agingItems.Sum(x => x.Aging_6);
            this.Aging_7 = agingItems.Sum(x => x.Aging_7);
            this.Aging_8 = agingItems.Sum(x => x.Aging_8);
            this.Aging_9 = agingItems.Sum(x => x.Aging_9);
            this.AgingTotal = agingItems.Sum(x => x.AgingTotal);
            this.CAR = agingItems.Sum(x => x.CAR);
        }

        public decimal Aging_0 { get; set; }

        public decimal Aging_1 { get; set; }

        public decimal Aging_2 { get; set; }

        public decimal Aging_3 { get; set; }

        public decimal Aging_4 { get; set; }

        public decimal Aging_5 { get; set; }

        public decimal Aging_6 { get; set; }

        public decimal Aging_7 { get; set; }

        public decimal Aging_8 { get; set; }

        public decimal Aging_9 { get; set; }

        public decimal AgingTotal { get; set; }

        /// <summary>
        /// Only the ten buckets are tested: a row whose buckets are zero but whose CAR or
        /// AgingTotal is nonzero still reports empty.
        /// </summary>
        public bool AgingIsEmpty { get => this.Aging_0.AmountIsZero() && this.Aging_1.AmountIsZero() && this.Aging_2.AmountIsZero() && this.Aging_3.AmountIsZero() && this.Aging_4.AmountIsZero() && this.Aging_5.AmountIsZero() && this.Aging_6.AmountIsZero() && this.Aging_7.AmountIsZero() && this.Aging_8.AmountIsZero() && this.Aging_9.AmountIsZero(); }

        public decimal CAR { get; set; }

        public int ActorId { get; set; }

        public string ActorName { get; set; }

        public string ActorNumber { get; set; }

        public string ActorPhone { get; set; }
    }
}
