/*
 * Builds a variation report for one actor that compares planned hours, entered hours valued at
 * each row's fee rate, and the billed Amount. RPIAVariationActorMatter_Actor stores the name and
 * client number and creates one matter node. RPIAVariationHelper.SetSums fills the seven variation
 * totals of any IRPIAVariationSums node. The actor node's own totals are not filled by its
 * constructor.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.SYRANOR;

namespace OBVATO.Reporting
{
    public class RPIAVariationActorMatter_Actor : IRPIAVariationSums
    {
        public RPIAVariationActorMatter_Actor(string actorName, List<RpInvoicedActivity> activities, bool hasMatterRef = false, string clientNumber = null)
        {
            this.ActorName = actorName;
            this.ClientNumber = clientNumber;



            if (Matters == null) Matters = new List<RPIAVariationActorMatter_Matter>();

            // Without a matter reference the node gets a null Matter and no totals. With one, the
            // matter is the first row's and the totals cover all rows; in that case an empty list
            // makes First() throw.
            if (!hasMatterRef)
            {
                Matters.Add(new RPIAVariationActorMatter_Matter(activities) { Matter = null });
            }
            else
            {
                var matter = new RPIAVariationActorMatter_Matter(activities) { Matter = activities.First().Matter };
                RPIAVariationHelper.SetSums(activities, matter);
                Matters.Add(matter);
            }
        }

        public string ActorName { get; set; }
        public string ClientNumber { get; set; }
        public List<RPIAVariationActorMatter_Matter> Matters { get; set; }

        public decimal PlanifiedTime { get; set; }
        public decimal EnteredTime { get; set; }
        public decimal EnteredTimeAmount { get; set; }
        public decimal Variation { get; set; }
        public decimal VariationAmount { get; set; }
        public decimal Adjustement { get; set; }
        public decimal AdjustementAmount { get; set; }
    }
    public class RPIAVariationActorMatter_Matter : IRPIAVariationSums
    {
        /// <summary>
        /// The activities argument is not read, and totals come only from
        /// RPIAVariationHelper.SetSums.
        /// </summary>
        public RPIAVariationActorMatter_Matter(List<RpInvoicedActivity> activities)
        {
            
        }
        public RpMatterInfos Matter { get; set; }

        public decimal PlanifiedTime { get; set; }
        public decimal EnteredTime { get; set; }
        public decimal EnteredTimeAmount { get; set; }
        public decimal Variation { get; set; }
        public decimal VariationAmount { get; set; }
        public decimal Adjustement { get; set; }
        public decimal AdjustementAmount { get; set; }
    }

    public static class RPIAVariationHelper
    {

        public static decimal GetPlanifiedTime(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.HourPlanified);
        }

        public static decimal GetEnteredTime(IEnumerable<RpInvoicedActivity> activities)
        {
            // Entered time includes pro bono hours, unlike RPIASummaryHelper's invoicable time.
            // For example, 2, 1 and 0 give 3.
            return activities.Sum(x => x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB);
        }

        public static decimal GetEnteredTimeAmount(IEnumerable<RpInvoicedActivity> activities)
        {
            // Rows with a missing, zero or negative FeeRate add nothing.
            return activities.Sum(x =>
                x.FeeRate.GetValueOrDefault() > 0
                    ? (x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB) * x.FeeRate.GetValueOrDefault()
                    : 0);
        }

        public static decimal GetSumTime(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.Hour);
        }

        public static decimal GetVariation(IEnumerable<RpInvoicedActivity> activities)
        {
            // The rate check also keeps the division from throwing DivideByZeroException. For
            // example, Amount 500, rate 200 and 3 entered hours give 500/200 - 3 = -0.5 hours.
            return activities.Sum(x =>
                    x.FeeRate.GetValueOrDefault() > 0
                        ? (x.Amount / x.FeeRate.GetValueOrDefault()) - (x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB)
                        : 0);
        }

        public static decimal GetVariationAmount(IEnumerable<RpInvoicedActivity> activities)
        {
            // Without a positive rate the whole Amount counts as variation. With rate 200, 3 hours
            // and Amount 500, the result is 500 - 600 = -100.
            return activities.Sum(x => x.FeeRate.GetValueOrDefault() > 0
                        ? x.Amount - (x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB) * x.FeeRate.GetValueOrDefault()
                        : x.Amount);
        }

        /// <summary>
        /// Repeats the formulas of the methods above inline rather than calling them, so a change
        /// to one formula has to be made in both places.
        /// </summary>
        public static void SetSums(IEnumerable<RpInvoicedActivity> activities, IRPIAVariationSums sums)
        {
            sums.PlanifiedTime = activities.Sum(x => x.HourPlanified);
            sums.EnteredTime = activities.Sum(x => x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB);
            sums.EnteredTimeAmount = activities.Sum(x =>
                    x.FeeRate.GetValueOrDefault() > 0
                        ? (x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB) * x.FeeRate.GetValueOrDefault()
                        : 0);
            sums.Variation = activities.Sum(x =>
                    x.FeeRate.GetValueOrDefault() > 0
                        ? (x.Amount / x.FeeRate.GetValueOrDefault()) - (x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB)
                        : 0);
            sums.VariationAmount = activities.Sum(x => x.FeeRate.GetValueOrDefault() > 0
                        ? x.Amount - (x.Hour_FA_HO + x.Hour_FA_FO + x.Hour_FA_PB) * x.FeeRate.GetValueOrDefault()
                        : x.Amount);

            // Both adjustments read values assigned just above, so they must come last. With the
            // example row, 3 + (-0.5) gives 2.5 hours, which is Amount/FeeRate, and 600 + (-100)
            // gives 500, which is the Amount. With no positive rate they reduce to EnteredTime and
            // Amount.
            sums.Adjustement = sums.EnteredTime + sums.Variation;
            sums.AdjustementAmount = sums.EnteredTimeAmount + sums.VariationAmount;
        }
    }
}
