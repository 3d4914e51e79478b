/*
 * Builds one row of a payment report, pairing a payment with the invoice it relates to. The
 * constructor copies the payment fields and, when one is given, the invoice fields, and looks up
 * matter data from the payment's MatterId and Context. The split, balance and employee fields are
 * left for the caller to fill afterwards. Alias properties at the end expose the same values under
 * the names the report sheet reads.
 */
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Extensions;
using System;

namespace OBVATO.Reporting
{
    public class RpARPaymentStats
    {
        /// <summary>
        /// Invoice may be null, for a payment not tied to an invoice. In that case every Invoice
        /// field keeps its default of 0, null or false.
        /// </summary>
        public RpARPaymentStats(SubLedgerTransaction payment, SubLedgerTransaction invoice)
        {
            // The matter comes from the payment, not the invoice, so the row belongs to the
            // payment's matter.
            Matter = RpMatterInfos.CreateWithCache(payment.MatterId, payment.Context);

            PaymentId = payment.Id;
            PaymentRef = payment.Reference;
            PaymentAmount = payment.TotalPayAmount;
            PaymentDate = payment.TransDate;

            if (invoice != null)
            {
                InvoiceId = invoice.Id;
                InvoiceNumber = invoice.Number;
                InvoiceAmount = invoice.TotalTransAmount;
                InvoiceDate = invoice.TransDate;
                // Only the Credit type marks the row as a credit; every other invoice type leaves
                // this false.
                InvoiceIsCredit = invoice.TransType == SubLedgerTransactionType.Credit;
                // True when the invoice still has a non-zero balance, as judged by
                // AmountIsNotZero.
                InvoiceHasBalance = DecimalExtension.AmountIsNotZero(invoice.Balance);
            }
        }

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
        public string MatterMatterState => Matter.MatterState;
        public int MatterInfoBureauId => Matter.InfoBureauId;
        public string MatterInfoBureauIdentifiant => Matter.InfoBureauIdentifiant;

        // Invoice
        public int InvoiceId { get; set; }
        public string InvoiceNumber { get; set; }
        public decimal InvoiceAmount { get; set; }
        public System.DateTime? InvoiceDate { get; set; }
        public bool InvoiceIsCredit { get; set; }
        public bool InvoiceHasBalance { get; set; }

        // Payment
        public int PaymentId { get; set; }
        public string PaymentRef { get; set; }
        public decimal PaymentAmount { get; set; }
        public System.DateTime? PaymentDate { get; set; }

        // Split
        public decimal BalanceBeforeSplit { get; set; }
        internal RpActorItem SplitEmploye { get; set; }

        public string SplitEmployeFirstAndLastName
        {
            // Returns an empty string rather than null when no employee is set, so the report can
            // print it directly.
            get { return SplitEmploye == null ? string.Empty : SplitEmploye.FullName; }
        }

        public decimal SplitPercent { get; set; }
        public decimal SplitTax { get; set; }
        public decimal SplitFee { get; set; }
        public decimal SplitOutlay { get; set; }
        public decimal SplitInterest { get; set; }
        public decimal Unapplied { get; set; }

        /// <summary>
        /// The names of the payments sheet: the matter's lawyers (responsible for the file and
        /// for the matter), the payment, and the employee's share of it by kind.
        /// </summary>
        public string OpenedByName { get { return MatterERCName; } }
        public string ResponsibleName { get { return MatterERDName; } }
        public System.DateTime? PaidDate { get { return PaymentDate; } }
        public decimal PaidAmount { get { return PaymentAmount; } }
        /// <summary>
        /// Each alias only returns its source property, so assigning the split or payment value
        /// changes the alias too.
        /// </summary>
        public decimal Distribution { get { return SplitPercent; } }
        public decimal Taxes { get { return SplitTax; } }
        public decimal Disbursement { get { return SplitOutlay; } }
        public decimal Fee { get { return SplitFee; } }
        public decimal Interest { get { return SplitInterest; } }
    }
}
