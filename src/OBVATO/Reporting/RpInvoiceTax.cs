namespace OBVATO.Reporting
{
    /// <summary>
    /// One tax of an invoice: the tax (system id, name, registration number, rate when it is a
    /// percentage), the taxable amount, the tax computed, the adjustment made on it (with its
    /// description) and the amount charged (computed plus adjustment).
    /// </summary>
    public class RpInvoiceTax
    {
        public int SystemId { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public decimal Percent { get; set; }
        public decimal TaxablesMnt { get; set; }
        public decimal CalculatedTax { get; set; }
        public decimal Adjustement { get; set; }
        public string AdjustementDescription { get; set; }
        public decimal Amount { get; set; }
    }
}
