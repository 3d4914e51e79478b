/*
 * Holds the summary trees for invoiced activities per actor and matter and per fee and matter,
 * plus RPIASummaryHelper, which computes the nine Sum* totals that every summary node here shares
 * through IRPIASummarySums. Each tree is built top-down from one activity list. A parent
 * constructor creates its child, sets the child's key from the first row, then calls SetSums on
 * it. The HasActorRef and HasMatterRef flags choose, per level, between a key with totals and a
 * null key with zero totals. Matter nodes compute nothing themselves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.SYRANOR;

namespace OBVATO.Reporting
{
    #region RPIASummaryActorMatter_Fee

    public class RPIASummaryActorMatter_Fee : RPIASummaryFeeBase, IRPIASummarySums
    {
        /// <summary>
        /// Builds the single matter node of a fee. The caller sets FeeCode, FeeRate and the fee's
        /// own totals after this constructor returns.
        /// </summary>
        public RPIASummaryActorMatter_Fee(List<RpInvoicedActivity> activities, bool hasMatterRef = false) : base(hasMatterRef)
        {
            if (Matters == null) Matters = new List<RPIASummaryActorMatter_Matter>();

            if (!HasMatterRef)
            {
                // With no matter reference, the one matter node gets a null Matter and no SetSums
                // call, so its totals stay zero.
                Matters.Add(new RPIASummaryActorMatter_Matter(activities) { Matter = null });
            }
            else
            {
                // With a reference, the matter is taken from the first row and the node's totals
                // cover all rows in the list.
                var matter = new RPIASummaryActorMatter_Matter(activities) {Matter = activities.First().Matter};
                RPIASummaryHelper.SetSums(activities, matter);
                Matters.Add(matter);
            }
        }
        public RPIASummaryActorMatter_Fee()
        : base(false)
        {
        }
        public string FeeCode { get; set; }
        public decimal? FeeRate { get; set; }
        public List<RPIASummaryActorMatter_Matter> Matters { get; set; }

        #region RPIASummarySums

        public int SumActivity { get; set; }
        public decimal SumInvoicableTime { get; set; }
        public decimal SumNotInvoicableTime { get; set; }
        public decimal SumProBonoTime { get; set; }
        public decimal SumTime { get; set; }
        public decimal SumHonoraireHourlyRateMatter { get; set; }
        public decimal SumHonoraireFlatRateMatter { get; set; }
        public decimal SumHonoraire { get; set; }
        public decimal SumOutlay { get; set; }
        #endregion
    }


    #endregion
    public class RPIASummaryFeeMatter : RPIASummaryFeeBase
    {
        public RPIASummaryFeeMatter(List<RpInvoicedActivity> activities, bool hasMatterRef = false)
        : base(hasMatterRef)
        {
            // FeeCode and FeeRate come from the first row only, while the fee's totals are
            // computed over the whole list. The report's ReportSum* totals are not set here.
            var fee = new RPIASummaryActorMatter_Fee(activities, HasMatterRef) { FeeCode = activities.First().FeeCode, FeeRate = activities.First().FeeRate};
            RPIASummaryHelper.SetSums(activities, fee);
            this.Fee = fee;

        }
        public RPIASummaryFeeMatter()
        : base(false)
        {
        }

        public RPIASummaryActorMatter_Fee Fee { get; set; }

        public int ReportSumActivity { get; set; }
        public decimal ReportSumInvoicableTime { get; set; }
        public decimal ReportSumNotInvoicableTime { get; set; }
        public decimal ReportSumProBonoTime { get; set; }
        public decimal ReportSumTime { get; set; }
        public decimal ReportSumHonoraireHourlyRateMatter { get; set; }
        public decimal ReportSumHonoraireFlatRateMatter { get; set; }
        public decimal ReportSumHonoraire { get; set; }
        public decimal ReportSumOutlay { get; set; }
    }
    
    /// <summary>
    /// Carries the matter flag for the fee classes. Derived constructors read HasMatterRef after
    /// this constructor has stored it.
    /// </summary>
    public class RPIASummaryFeeBase
    {
        public RPIASummaryFeeBase(bool hasMatterRef)
        {
            this.HasMatterRef = hasMatterRef;
        }
        public bool HasMatterRef { get; set; }
    }

    public class RPIASummaryActorMatter : RPIASummaryActorMatterBase
    {
        public RPIASummaryActorMatter(List<RpInvoicedActivity> activities, bool hasActorRef = false, bool hasMatterRef = false) : base(hasActorRef, hasMatterRef)
        {
            // Tests the parameter rather than the HasActorRef property, and both hold the same
            // value once the base constructor has run.
            if (!hasActorRef)
            {
                Actor = new RPIASummaryActorMatter_Actor(activities, HasMatterRef) { Actor = null};
            }
            else
            {
                // An empty list makes First() throw InvalidOperationException, both here and in
                // the matter node's branch below.
                var actor = new RPIASummaryActorMatter_Actor(activities, HasMatterRef) {Actor = activities.First().Actor};
                RPIASummaryHelper.SetSums(activities, actor);
                this.Actor = actor;
            }
        }
        public RPIASummaryActorMatter() : base(false, false)
        {
        }

        public RPIASummaryActorMatter_Actor Actor { get; set; }

        public int ReportSumActivity { get; set; }
        public decimal ReportSumInvoicableTime { get; set; }
        public decimal ReportSumNotInvoicableTime { get; set; }
        public decimal ReportSumProBonoTime { get; set; }
        public decimal ReportSumTime { get; set; }
        public decimal ReportSumHonoraireHourlyRateMatter { get; set; }
        public decimal ReportSumHonoraireFlatRateMatter { get; set; }
        public decimal ReportSumHonoraire { get; set; }
        public decimal ReportSumOutlay { get; set; }
    }
    public class RPIASummaryActorMatter_Actor : RPIASummaryActorMatterBase, IRPIASummarySums
    {
        public RPIASummaryActorMatter_Actor(List<RpInvoicedActivity> activities, bool hasMatterRef = false) : base(false, hasMatterRef)
        {
            if (Matters == null) Matters = new List<RPIASummaryActorMatter_Matter>();

            if (!HasMatterRef)
            {
                Matters.Add(new RPIASummaryActorMatter_Matter(activities) { Matter = null});
            }
            else
            {
                var matter = new RPIASummaryActorMatter_Matter(activities) { Matter = activities.First().Matter };
                RPIASummaryHelper.SetSums(activities, matter);
                Matters.Add(matter);
            }
        }
        public RPIASummaryActorMatter_Actor() : base(false, false)
        {
        }
        public RpActor Actor { get; set; }
        public List<RPIASummaryActorMatter_Matter> Matters { get; set; }

        #region RPIASummarySums

        public int SumActivity { get; set; }
        public decimal SumInvoicableTime { get; set; }
        public decimal SumNotInvoicableTime { get; set; }
        public decimal SumProBonoTime { get; set; }
        public decimal SumTime { get; set; }
        public decimal SumHonoraireHourlyRateMatter { get; set; }
        public decimal SumHonoraireFlatRateMatter { get; set; }
        public decimal SumHonoraire { get; set; }
        public decimal SumOutlay { get; set; }
        #endregion
    }

    public class RPIASummaryActorMatter_Matter : RPIASummaryActorMatterBase, IRPIASummarySums
    {
        /// <summary>
        /// The activities argument is not read. A matter node's totals are set only by its parent's
        /// SetSums call.
        /// </summary>
        public RPIASummaryActorMatter_Matter(List<RpInvoicedActivity> activities) : base(false, false)
        {
            
        }
        public RpMatterInfos Matter { get; set; }

        #region RPIASummarySums

        public int SumActivity { get; set; }
        public decimal SumInvoicableTime { get; set; }
        public decimal SumNotInvoicableTime { get; set; }
        public decimal SumProBonoTime { get; set; }
        public decimal SumTime { get; set; }
        public decimal SumHonoraireHourlyRateMatter { get; set; }
        public decimal SumHonoraireFlatRateMatter { get; set; }
        public decimal SumHonoraire { get; set; }
        public decimal SumOutlay { get; set; }
        #endregion
    }

    public class RPIASummaryActorMatterBase
    {
        public RPIASummaryActorMatterBase(bool hasActorRef, bool hasMatterRef)
        {
            HasActorRef = hasActorRef;
            HasMatterRef = hasMatterRef;
        }
        public bool HasActorRef { get; set; }
        public bool HasMatterRef { get; set; }
    }
    public static class RPIASummaryHelper
    {
        public static decimal GetSumTimeInvoicableOnly(IEnumerable<RpInvoicedActivity> activities)
        {
            // Invoicable time adds only the hourly-rate and flat-rate hours, and pro bono hours
            // are counted separately. For example, Hour_FA_HO 2 and Hour_FA_FO 1.5 give 3.5.
            return activities.Sum(x => x.Hour_FA_HO + x.Hour_FA_FO);
        }
        public static decimal GetSumTimeNonInvoicableOnly(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.Hour_NT_NF);
        }
        public static decimal GetSumTimeProBonoOnly(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.Hour_FA_PB);
        }
        /// <summary>
        /// Sums the Hour field directly rather than adding the partial hour totals above, so
        /// SumTime need not equal their sum.
        /// </summary>
        public static decimal GetSumTime(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.Hour);
        }
        public static decimal GetSumHonoraryHourlyRate(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.Mnt_FA_HO);
        }
        public static decimal GetSumHonoraryFlatRate(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.Mnt_FA_FO);
        }
        /// <summary>
        /// The total fee adds the pro bono, flat-rate and hourly amounts. For example, 0, 50 and
        /// 100 give 150, while the two methods above report the 50 and the 100 separately.
        /// </summary>
        public static decimal GetSumHonorary(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.Mnt_FA_PB + x.Mnt_FA_FO + x.Mnt_FA_HO);
        }
        public static decimal GetSumOutlay(IEnumerable<RpInvoicedActivity> activities)
        {
            return activities.Sum(x => x.Mnt_Outlay);
        }
        /// <summary>
        /// Each assignment makes its own pass over activities, so a deferred query is evaluated
        /// nine times. An empty sequence gives zero for every total. Decimal Sum throws
        /// OverflowException if a total leaves the decimal range.
        /// </summary>
        public static void SetSums(IEnumerable<RpInvoicedActivity> activities, IRPIASummarySums sums)
        {
            // Counts distinct Ids, so several rows for one activity count once: rows with Ids 7, 7
            // and 9 give 2.
            sums.SumActivity = activities.GroupBy(x => x.Id).Count();
            sums.SumInvoicableTime = GetSumTimeInvoicableOnly(activities);
            sums.SumNotInvoicableTime = GetSumTimeNonInvoicableOnly(activities);
            sums.SumProBonoTime = GetSumTimeProBonoOnly(activities);
            sums.SumTime = GetSumTime(activities);
            sums.SumHonoraire = GetSumHonorary(activities);
            sums.SumHonoraireFlatRateMatter = GetSumHonoraryFlatRate(activities);
            sums.SumHonoraireHourlyRateMatter = GetSumHonoraryHourlyRate(activities);
            sums.SumOutlay = GetSumOutlay(activities);
        }
    }
}
