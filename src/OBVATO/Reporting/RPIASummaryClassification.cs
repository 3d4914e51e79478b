/*
 * Summarizes a list of invoiced activities under a classification name: the constructor stores the
 * name and fills the nine Sum* totals through RPIASummaryHelper.SetSums.
 */
using System.Collections.Generic;
using OBVATO.SYRANOR;

namespace OBVATO.Reporting
{
    public class RPIASummaryClassification : IRPIASummarySums
    {
        public RPIASummaryClassification(List<RpInvoicedActivity> activities, string classificationName)
        {
            this.Classification = classificationName;
            // SetSums writes only the Sum* properties of IRPIASummarySums, so the ReportSum*
            // properties keep zero unless they are set from outside. No First() call is made here,
            // so an empty list gives zero totals instead of throwing.
            RPIASummaryHelper.SetSums(activities, this);
        }
        public string Classification { get; set; }

        #region RPIASummarySums

        public int ReportSumActivity { get; set; }
        public decimal ReportSumInvoicableTime { get; set; }
        public decimal ReportSumNotInvoicableTime { get; set; }
        public decimal ReportSumProBonoTime { get; set; }
        public decimal ReportSumTime { get; set; }
        public decimal ReportSumHonoraireHourlyRateMatter { get; set; }
        public decimal ReportSumHonoraireFlatRateMatter { get; set; }
        public decimal ReportSumHonoraire { get; set; }
        public decimal ReportSumOutlay { get; set; }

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
}
