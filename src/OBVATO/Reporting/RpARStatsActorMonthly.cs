using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting
{
    /// <summary>
    /// The monthly statistics of one lawyer: for each of twelve months, what was billed in the
    /// month and in the same month a year before, and the time recorded in both.
    /// </summary>
    public class RpARStatsActorMonthly
    {
        public RpARStatsActorMonthly()
        {
            Periods = new List<RpARStatsPeriod>();
        }

        public int ActorId { get; set; }
        public string ActorName { get; set; }
        public List<RpARStatsPeriod> Periods { get; set; }
    }

    /// <summary>
    /// One month of the statistics and the month it is compared with.
    /// </summary>
    public class RpARStatsPeriod
    {
        public RpARStatsPeriod()
        {
            Current = new RpARStatsSummary();
            Compare = new RpARStatsSummary();
        }

        public DateTime CurrentStart { get; set; }
        public DateTime CurrentEnd { get; set; }
        public DateTime CompareStart { get; set; }
        public DateTime CompareEnd { get; set; }
        public RpARStatsSummary Current { get; set; }
        public RpARStatsSummary Compare { get; set; }

        /// <summary>
        /// Billable and non-billable hours recorded in the month and in the compared month.
        /// </summary>
        public decimal RecordedCurrentTimeBill { get; set; }
        public decimal RecordedCurrentTimeNB { get; set; }
        public decimal RecordedCompareTimeBill { get; set; }
        public decimal RecordedCompareTimeNB { get; set; }
    }

    /// <summary>
    /// What a lawyer billed: the hours, their value, the adjustment over that value and the
    /// total, from the share of the lawyer in invoices (its distribution line). Credit notes
    /// bring their negative amounts.
    /// </summary>
    public class RpARStatsSummary
    {
        public RpARStatsSummary()
        {
        }

        public RpARStatsSummary(ClientTransaction transaction, SubLedgerDistribution distribution)
        {
            if (distribution == null)
                return;

            Count = 1;
            Hour = distribution.BilledHour;
            HourAmount = distribution.BilledHourMnt;
            Adjustment = distribution.BilledAjustementMnt;
            Total = distribution.TotalMnt;
        }

        /// <summary>
        /// Adds the amounts of another summary to this one.
        /// </summary>
        public void Add(RpARStatsSummary other)
        {
            if (other == null)
                return;

            Count += other.Count;
            Hour += other.Hour;
            HourAmount += other.HourAmount;
            Adjustment += other.Adjustment;
            Total += other.Total;
        }

        /// <summary>
        /// The number of invoice shares summed.
        /// </summary>
        public int Count { get; set; }
        public decimal Hour { get; set; }
        public decimal HourAmount { get; set; }
        public decimal Adjustment { get; set; }
        public decimal Total { get; set; }
    }
}
