/*
 * Builds a summary of invoiced activities per actor and activity code as a three-level tree: the
 * report, one actor node, and a Codes list holding a single code node. Every node is built from
 * the same activity list. The flags in RPIASummaryActorActivityCodeBase decide whether a level
 * takes the first row's actor or code and whether RPIASummaryHelper.SetSums fills its Sum* totals.
 * When a flag is false, the level gets a null key and its totals stay zero. These constructors
 * leave the report's ReportSum* totals at zero.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.SYRANOR;

namespace OBVATO.Reporting
{
    public class RPIASummaryActorActivityCode : RPIASummaryActorActivityCodeBase
    {
        public RPIASummaryActorActivityCode(List<RpInvoicedActivity> activities, bool hasActorRef = false, bool hasCodeRef = false) : base(hasActorRef, hasCodeRef)
        {
            // The actor node is built with its own HasActorRef false. Only HasCodeRef is passed
            // on, read back from the property the base constructor has just set.
            if (!hasActorRef)
            {
                Actor = new RPIASummaryActorActivityCode_Actor(activities, HasCodeRef) { Actor = null };
            }
            else
            {
                // The actor comes from the first row, and an empty list makes First() throw. The
                // node's Sum* totals cover every row in the list, not only the rows of that actor.
                var actor = new RPIASummaryActorActivityCode_Actor(activities, HasCodeRef) { Actor = activities.First().Actor };
                RPIASummaryHelper.SetSums(activities, actor);
                this.Actor = actor;
            }
        }

        public RPIASummaryActorActivityCode() : base(false, false)
        {
        }

        public RPIASummaryActorActivityCode_Actor Actor { get; set; }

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
    public class RPIASummaryActorActivityCode_Actor : RPIASummaryActorActivityCodeBase, IRPIASummarySums
    {
        public RPIASummaryActorActivityCode_Actor(List<RpInvoicedActivity> activities, bool hasCodeRef = false) : base(false, hasCodeRef)
        {
            if (Codes == null) Codes = new List<RPIASummaryActorActivityCode_ActivityCode>();

            if (!HasCodeRef)
            {
                // Without a code reference the node gets a null Code, no description and no
                // SetSums call, so all its totals remain zero.
                Codes.Add(new RPIASummaryActorActivityCode_ActivityCode(activities) { Code = null});
            }
            else
            {
                // Code and CodeDescription both come from the first row of the list, whatever the
                // other rows hold.
                var code = new RPIASummaryActorActivityCode_ActivityCode(activities) { Code = activities.First().Code, CodeDescription = activities.First().CodeDescription};
                RPIASummaryHelper.SetSums(activities, code);
                Codes.Add(code);
            }
        }

        public RPIASummaryActorActivityCode_Actor() : base(false, false)
        {

        }
        public RpActor Actor { get; set; }
        public List<RPIASummaryActorActivityCode_ActivityCode> Codes { get; set; }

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

    public class RPIASummaryActorActivityCode_ActivityCode : RPIASummaryActorActivityCodeBase, IRPIASummarySums
    {
        /// <summary>
        /// The activities argument is not read. A code node's totals are filled only when its actor
        /// node calls SetSums on it.
        /// </summary>
        public RPIASummaryActorActivityCode_ActivityCode(List<RpInvoicedActivity> activities) : base(false, false)
        {
        }

        public string Code { get; set; }
        public string CodeDescription { get; set; }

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

    /// <summary>
    /// Holds the two flags shared by the report, actor and code classes. Derived constructors read
    /// them right after this constructor stores them.
    /// </summary>
    public class RPIASummaryActorActivityCodeBase
    {
        public RPIASummaryActorActivityCodeBase(bool hasActorRef, bool hasCodeRef)
        {
            HasActorRef = hasActorRef;
            HasCodeRef = hasCodeRef;
        }
        public bool HasActorRef { get; set; }
        public bool HasCodeRef { get; set; }
    }
}
