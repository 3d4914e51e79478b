/*
 * Splits a supplier transaction's amounts into invoiced, credited, paid and outstanding columns.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Reporting
{
    public class RpAPTransListAmount
    {
        public RpAPTransListAmount(SupplierTransaction trans)
        {
            // Only facturation types fill Invoiced or Credit; any other type leaves both at 0 and
            // sets just Payment.
            if (OBVATO.Core.BusinessTools.Ledger.BTSubLedgerTransaction.TransactionTypeIsFacturation(trans.TransType))
            {
                if (trans.TransType == SubLedgerTransactionType.Invoice)
                {
                    Invoiced = trans.TotalTransAmount;
                }
                else if(trans.TransType == SubLedgerTransactionType.Credit)
                {
                    Credit = -trans.TotalTransAmount;
                }

                Payment = trans.TotalPayAmount;
            }
            else
            {
                Payment = trans.TotalPayAmount;
            }

            // Example: an invoice of 1000 with 300 paid gives Invoiced 1000, Payment 300 and CAP
            // 700.
            CAP = trans.TotalTransAmount - trans.TotalPayAmount;
        }
        public decimal Invoiced { get; set; }
        public decimal Payment { get; set; }
        public decimal Credit { get; set; }
        public decimal CAP { get; set; }
    }
}
