using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// One line of an invoice: an activity (or a group of activities, or an adjustment) with its
    /// code and description, its date, its kind (outlay, legal, taxable and which taxes), the
    /// hours and the time of each lawyer at each rate for fees, the quantity and unit price for
    /// outlays, the lawyer, and the amount billed.
    /// </summary>
    public class RpInvoiceDetail
    {
        public RpInvoiceDetail()
        {
            TimeEntries = new List<RpInvoiceVentilation>();
        }

        public int Id { get; set; }

        internal RpMatterInfos Matter { get; set; }

        public int MatterMatterId
        {
            get { return Matter != null ? Matter.MatterId : 0; }
        }

        public string MatterMatterNumber
        {
            get { return Matter?.MatterNumber; }
        }

        public string MatterMatterDescription
        {
            get { return Matter?.MatterDescription; }
        }

        public string Code { get; set; }
        public string Description { get; set; }
        public string DefaultDescriptionFR { get; set; }
        public string DefaultDescriptionEN { get; set; }

        /// <summary>
        /// The date printed (an adjustment shows 23:00 of its day).
        /// </summary>
        public DateTime? DetailDate { get; set; }

        /// <summary>
        /// The date the lines are sorted by (an adjustment sorts last).
        /// </summary>
        public DateTime SortDate { get; set; }

        public bool IsOutlay { get; set; }
        public bool IsJudicial { get; set; }
        public bool IsTaxable { get; set; }
        public bool TaxGST { get; set; }
        public bool TaxPST { get; set; }
        public bool IsAdjustement { get; set; }

        public decimal Hour { get; set; }
        public List<RpInvoiceVentilation> TimeEntries { get; set; }

        public decimal TimeEntriesHour
        {
            get { return TimeEntries.Sum(x => x.Hour); }
        }

        public decimal OutlayQte { get; set; }
        public decimal OutlayUnitPrice { get; set; }

        /// <summary>
        /// The initials of the lawyer (the first assignee).
        /// </summary>
        public string LawyerCode { get; set; }

        public string LawyerName { get; set; }

        /// <summary>
        /// The status of the activity, as text.
        /// </summary>
        public string ActivityState { get; set; }

        public decimal Amount { get; set; }
    }
}
