using System.Collections.Generic;

namespace OBVATO.Reporting
{
    /// <summary>
    /// The remittance of the GST (TPS) and the QST (TVQ) over a period: the sales figure, for
    /// each tax what was collected, the input credits and what is payable, and the postings of
    /// the accounts of the two taxes (collected, then paid, for each).
    /// </summary>
    public class RpTpsTvq
    {
        public RpTpsTvq()
        {
            TPS = new RpTpsTvqTax();
            TVQ = new RpTpsTvqTax();
            Taxes = new List<RpGLAccountDetails>();
        }

        public decimal SalesFigure { get; set; }
        public RpTpsTvqTax TPS { get; set; }
        public RpTpsTvqTax TVQ { get; set; }
        public List<RpGLAccountDetails> Taxes { get; set; }
    }

    /// <summary>
    /// One tax of the remittance: its name and registration number, the tax collected, the
    /// input credits (tax paid) and what is payable (collected less credits).
    /// </summary>
    public class RpTpsTvqTax
    {
        public string Name { get; set; }
        public string RegisteredNumber { get; set; }
        public decimal Collectible { get; set; }
        public decimal InputCredit { get; set; }
        public decimal Payable { get; set; }
    }
}
