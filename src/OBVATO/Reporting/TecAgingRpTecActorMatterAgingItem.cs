/*
 * Defines two actor rows that keep their matters. RpTecActorMatterAgingItem adds the base sums and
 * stores its matters sorted by matter number. RpTecActorSumMatterAgingItem goes further and fills
 * the Sum-prefixed totals from that stored list.
 */
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpTecActorMatterAgingItem : RpTecActorAgingItem
    {
        /// <summary>
        /// Matters stays null here, so the subclass's ComputeSums would throw until Matters is set.
        /// </summary>
        public RpTecActorMatterAgingItem()
        {
        }

        /// <summary>
        /// The base constructor sums the input first; then the input is enumerated again to build a
        /// new sorted list.
        /// </summary>
        public RpTecActorMatterAgingItem(IEnumerable<RpTecMatterAgingItem> agingItems) : base(agingItems)
        {
            this.Matters = agingItems.OrderBy(x => x.MatterMatterNumber).ToList();
        }

        public List<RpTecMatterAgingItem> Matters { get; set; }
    }

    public class RpTecActorSumMatterAgingItem : RpTecActorMatterAgingItem
    {
        public RpTecActorSumMatterAgingItem()
        {
        }

        /// <summary>
        /// The base constructor has already set Matters, so ComputeSums can read it. Right after
        /// construction, each Sum value equals the matching base Aging value from the same input.
        /// They drift apart only if Matters is changed and ComputeSums is called again.
        /// </summary>
        public RpTecActorSumMatterAgingItem(IEnumerable<RpTecMatterAgingItem> agingItems) : base(agingItems)
        {
            this.ComputeSums();
        }

        public decimal SumAging_0 { get; set; }

        public decimal SumAging_1 { get; set; }

        public decimal SumAging_2 { get; set; }

        public decimal SumAging_3 { get; set; }

        public decimal SumAging_4 { get; set; }

        public decimal SumAging_5 { get; set; }

        public decimal SumAging_6 { get; set; }

        public decimal SumAging_7 { get; set; }

        public decimal SumAging_8 { get; set; }

        public decimal SumAging_9 { get; set; }

        public decimal SumAgingTotal { get; set; }

        public decimal SumCAR { get; set; }

        /// <summary>
        /// The sums read the stored Matters list rather than the constructor input, so recalling
        /// this after editing Matters refreshes the Sum fields but leaves the base Aging fields
        /// untouched. An empty list gives zeros.
        /// </summary>
        public void ComputeSums()
        {
            this.SumAging_0 = this.Matters.Sum(x => x.Aging_0);
            this.SumAging_1 = this.Matters.Sum(x => x.Aging_1);
            this.SumAging_2 = this.Matters.Sum(x => x.Aging_2);
            this.SumAging_3 = this.Matters.Sum(x => x.Aging_3);
            this.SumAging_4 = this.Matters.Sum(x => x.Aging_4);
            this.SumAging_5 = this.Matters.Sum(x => x.Aging_5);
            this.SumAging_6 = this.Matters.Sum(x => x.Aging_6);
            this.SumAging_7 = this.Matters.Sum(x => x.Aging_7);
            this.SumAging_8 = this.Matters.Sum(x => x.Aging_8);
            this.SumAging_9 = this.Matters.Sum(x => x.Aging_9);
            this.SumAgingTotal = this.Matters.Sum(x => x.AgingTotal);
            this.SumCAR = this.Matters.Sum(x => x.CAR);
        }
    }
}
