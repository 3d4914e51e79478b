namespace OBVATO.Reporting
{
    /// <summary>
    /// The time of one lawyer at one rate on an invoice (the ventilation of the fees): who
    /// (id, initials, names), the fee code and rate, the hours, and their value.
    /// </summary>
    public class RpInvoiceVentilation
    {
        public int ActorId { get; set; }

        /// <summary>
        /// The lawyer's initials.
        /// </summary>
        public string LawyerCode { get; set; }

        public string LawyerName { get; set; }

        /// <summary>
        /// First and last name.
        /// </summary>
        public string LawyerName_FL { get; set; }

        /// <summary>
        /// Title, first and last name.
        /// </summary>
        public string LawyerName_TFL { get; set; }

        /// <summary>
        /// The code of the fee (rate) of the time; empty, or "-" in the summary, without one.
        /// </summary>
        public string PriceCode { get; set; }

        public decimal PriceValue { get; set; }

        public decimal Hour { get; set; }

        public decimal Amount
        {
            get { return Hour * PriceValue; }
        }
    }
}
