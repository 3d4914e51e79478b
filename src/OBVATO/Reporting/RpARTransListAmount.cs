/*
 * Splits one client ledger transaction or one trust transaction into the amount columns of an
 * accounts-receivable transaction list row. For a client transaction, facturation types put the
 * total transaction amount into one of Invoiced, Radiation, Credit or Other; provisions go to
 * BadDeptProv; every other type puts the paid amount into Payment. Trust transactions fill only
 * the trust columns. Neither constructor sets the two running-sum properties, so they stay zero
 * until a caller sets them.
 */
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpARTransListAmount
    {
        public RpARTransListAmount(ClientTransaction trans)
        {
            if (BTSubLedgerTransaction.TransactionTypeIsFacturation(trans.TransType))
            {
                // Invoice types are tested first, so a facturation type found in
                // InvoiceTransactionTypes lands in Invoiced even if a later branch would also
                // match it.
                if (BTSubLedgerTransaction.InvoiceTransactionTypes.Contains(trans.TransType))
                {
                    Invoiced = trans.TotalTransAmount;
                }
                else if (trans.TransType == SubLedgerTransactionType.Radiation)
                {
                    Radiation = trans.TotalTransAmount;
                }
                else if (trans.TransType == SubLedgerTransactionType.Credit)
                {
                    Credit = trans.TotalTransAmount;
                }
                else
                {
                    Other = trans.TotalTransAmount;
                }
            }
            else if (trans.TransType == SubLedgerTransactionType.Provision)
            {
                BadDeptProv = trans.TotalTransAmount;
            }
            else
            {
                Payment = trans.TotalPayAmount;
            }

            // CAR is the unpaid part of the transaction, for example 500 total and 200 paid gives
            // 300; provisions skip it and keep CAR at zero.
            if (trans.TransType != SubLedgerTransactionType.Provision)
                CAR = trans.TotalTransAmount - trans.TotalPayAmount;
        }

        public RpARTransListAmount(TrustTransaction trans)
        {
            // The object is new, so each += starts from zero and acts as a plain assignment; the
            // balance is fee plus settlement, for example 120 and -20 give 100.
            TrustFee += trans.MntFee;
            TrustSettlement += trans.MntSettlement;
            TrustBalance += trans.MntFee + trans.MntSettlement;
            // A missing main account gives an empty account number instead of null.
            TrustAccount = trans.MainAccountRef != null ? trans.MainAccountRef.Number : "";
        }

        public decimal Invoiced { get; set; }

        public decimal Payment { get; set; }

        public decimal Credit { get; set; }

        public decimal Other { get; set; }

        public decimal Radiation { get; set; }

        public decimal BadDeptProv { get; set; }

        public decimal CAR { get; set; }

        public decimal TrustFee { get; set; }

        public decimal TrustSettlement { get; set; }

        public decimal TrustBalance { get; set; }

        public string TrustAccount { get; set; }

        public decimal CAR_SumRunning { get; set; }

        public decimal Trust_SumRunning { get; set; }
    }
}
