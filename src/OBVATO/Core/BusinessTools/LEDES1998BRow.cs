using System;

namespace OBVATO.Core.BusinessTools
{
    /// <summary>
    /// One line of a LEDES 1998B file: the invoice fields repeat on every line, followed by the
    /// values of one invoice entry (a fee, an expense, or a tax line written as an expense).
    /// </summary>
    internal class LEDES1998BRow
    {
        public DateTime InvoiceDate { get; set; }
        public string InvoiceNumber { get; set; }
        public string ClientId { get; set; }
        public string LawFirmMatterId { get; set; }
        public decimal InvoiceTotal { get; set; }
        public DateTime? BillingStartDate { get; set; }
        public DateTime? BillingEndDate { get; set; }
        public string InvoiceDescription { get; set; }

        public int LineItemNumber { get; set; }
        /// <summary>
        /// F for a fee, E for an expense.
        /// </summary>
        public string LI_Type { get; set; }
        public decimal LI_NumberOfUnits { get; set; }
        public decimal LI_AdjustmentAmount { get; set; }
        public decimal LI_Total { get; set; }
        public DateTime? LI_Date { get; set; }
        public string LI_TaskCode { get; set; }
        public string LI_ExpenseCode { get; set; }
        public string LI_ActivityCode { get; set; }
        public string TimeKeeperId { get; set; }
        public string LI_Description { get; set; }
        public string LawFirmId { get; set; }
        public decimal LI_UnitCost { get; set; }
        public string TimeKeeperName { get; set; }
        public string TimeKeeperClassification { get; set; }
        public string ClientMatterId { get; set; }
    }
}
