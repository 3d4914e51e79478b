namespace OBVATO.Reporting
{
    /// <summary>
    /// What one lawyer brought to an invoice: hours billed, their value (Fee), and the
    /// adjustment (what the invoice billed for the lawyer beyond that value).
    /// </summary>
    public class RpInvoiceActorStats
    {
        public string LawyerName { get; set; }
        public decimal Hour { get; set; }
        public decimal Fee { get; set; }
        public decimal Adjust { get; set; }

        public decimal Total
        {
            get { return Fee + Adjust; }
        }
    }
}
