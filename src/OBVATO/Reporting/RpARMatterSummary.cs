/*
 * Accumulates one matter's receivables figures for a report. Ledger transactions and trust
 * transactions are fed in one at a time through the two AddTransaction overloads, which add to
 * running totals and track the latest invoice and payment dates. The matter's descriptive data
 * comes once from RpMatterInfos.CreateWithCache and is exposed as flat Matter-prefixed properties.
 * Totals start at zero and dates at null, so the object reflects only the transactions passed to
 * it.
 */
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Utilities.Extensions;
using System.Linq;

namespace OBVATO.Reporting
{
    public class RpARMatterSummary
    {
        public RpARMatterSummary(int matterId, Context context)
        {
            Matter = RpMatterInfos.CreateWithCache(matterId, context);
        }

        public RpARMatterSummary(Matter matter)
        {
            Matter = RpMatterInfos.CreateWithCache(matter);
        }

        /// <summary>
        /// Sorts a ledger transaction into one bucket. Billing types go to Invoiced, Radiation,
        /// Credit or Other by TotalTransAmount. A Provision goes to BadDeptProv, and any other
        /// non-billing type adds its TotalPayAmount to Payment.
        /// </summary>
        public void AddTransaction(ClientTransaction trans)
        {
            // CAR moves for every transaction except a Provision, which is kept apart in
            // BadDeptProv.
            var doRecalcCAR = true;

            if (BTSubLedgerTransaction.TransactionTypeIsFacturation(trans.TransType))
            {
                if (BTSubLedgerTransaction.InvoiceTransactionTypes.Contains(trans.TransType))
                {
                    Invoiced += trans.TotalTransAmount;
                }
                else if (trans.TransType == SubLedgerTransactionType.Radiation)
                {
                    Radiation += trans.TotalTransAmount;
                }
                else if (trans.TransType == SubLedgerTransactionType.Credit)
                {
                    Credit += trans.TotalTransAmount;
                }
                else
                {
                    Other += trans.TotalTransAmount;
                }
            }
            else
            {
                if (trans.TransType == SubLedgerTransactionType.Provision)
                {
                    doRecalcCAR = false;
                    BadDeptProv += trans.TotalTransAmount;
                }
                else
                {
                    Payment += trans.TotalPayAmount;
                }
            }

            if (doRecalcCAR)
            {
                // For example, a transaction of 100 with nothing paid adds 100, then one of 0 with
                // 40 paid subtracts 40, leaving CAR at 60.
                CAR += trans.TotalTransAmount - trans.TotalPayAmount;
            }

            // Dates are tracked separately from amounts. Invoice types move the invoice dates,
            // while Payment and TrustWithdraw move the payment dates, and each pair of fields is
            // updated with the same value here.
            if (BTSubLedgerTransaction.InvoiceTransactionTypes.Contains(trans.TransType))
            {
                LastInvoice = DateTimeExtension.GetNewest(LastInvoice, trans.TransDate);
                LastClientInvoice = DateTimeExtension.GetNewest(LastClientInvoice, trans.TransDate);
            }
            else if (trans.TransType == SubLedgerTransactionType.Payment)
            {
                LastPay = DateTimeExtension.GetNewest(LastPay, trans.TransDate);
                LastClientPay = DateTimeExtension.GetNewest(LastClientPay, trans.TransDate);
            }
            else if (trans.TransType == SubLedgerTransactionType.TrustWithdraw)
            {
                LastPay = DateTimeExtension.GetNewest(LastPay, trans.TransDate);
                LastClientPay = DateTimeExtension.GetNewest(LastClientPay, trans.TransDate);
            }
        }

        /// <summary>
        /// Trust amounts never touch CAR. A fee of 30 and a settlement of 20 add 30, 20 and 50 to
        /// TrustFee, TrustSettlement and TrustBalance.
        /// </summary>
        public void AddTransaction(TrustTransaction trans)
        {
            TrustFee += trans.MntFee;
            TrustSettlement += trans.MntSettlement;
            TrustBalance += trans.MntFee + trans.MntSettlement;
        }

        /// <summary>
        /// All Matter-prefixed properties read through this object, which both constructors set.
        /// </summary>
        internal RpMatterInfos Matter { get; set; }
        public int MatterMatterId => Matter.MatterId;
        public string MatterMatterNumber => Matter.MatterNumber;
        public System.DateTime? MatterOpenDate => Matter.OpenDate;
        public System.DateTime? MatterEndDate => Matter.EndDate;
        public int MatterClientId => Matter.ClientId;
        public string MatterClientName => Matter.ClientName;
        public string MatterClientNumber => Matter.ClientNumber;
        public string MatterClientPhone => Matter.ClientPhone;
        public int MatterERDId => Matter.ERDId;
        public string MatterERDName => Matter.ERDName;
        public int MatterERCId => Matter.ERCId;
        public string MatterERCName => Matter.ERCName;
        public string MatterMatterDescription => Matter.MatterDescription;
        public string MatterMatterType => Matter.MatterType;
        public string MatterPriceMode => Matter.PriceMode;
        public int MatterPriceModeSystemId => Matter.PriceModeSystemId;
        public decimal MatterFlatRateAmount => Matter.FlatRateAmount;
        public System.Collections.Generic.List<RpNoteRow> MatterNotes => Matter.Notes;
        public string MatterMatterState => Matter.MatterState;
        public int MatterInfoBureauId => Matter.InfoBureauId;
        public string MatterInfoBureauIdentifiant => Matter.InfoBureauIdentifiant;

        /// <summary>
        /// Each total sums the TotalTransAmount of its bucket, except Payment, which sums
        /// TotalPayAmount.
        /// </summary>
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
        /// <summary>
        /// These TEC and credit figures are not changed by either AddTransaction, so they hold
        /// whatever the caller assigns.
        /// </summary>
        public decimal TEC { get; set; }
        public decimal TECFee { get; set; }
        public decimal TECOutlay { get; set; }
        public bool HasCreditLimit { get; set; }
        public decimal CreditLimit { get; set; }
        public decimal CreditUsed { get; set; }
        public System.DateTime? LastPay { get; set; }
        public System.DateTime? LastInvoice { get; set; }
        public System.DateTime? LastClientPay { get; set; }
        public System.DateTime? LastClientInvoice { get; set; }
    }
}
