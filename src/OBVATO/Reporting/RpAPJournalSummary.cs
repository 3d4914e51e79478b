using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.ValriRio.Fields;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Linq;

namespace OBVATO.Reporting
{
    /// <summary>
    /// Splits a transaction into the amount before tax and the federal and provincial tax. Only
    /// billing types fill the invoice fields; every other type fills Payment alone. Interest is
    /// never set here and stays 0.
    /// </summary>
    public class RpAPJournalSummary
    {
        public RpAPJournalSummary(SupplierTransaction trans)
        {
            Context context = trans.Context;
            if (BTSubLedgerTransaction.TransactionTypeIsFacturation(trans.TransType))
            {
                Invoiced = trans.TotalTransAmount;
                if(trans.Taxes != null)
                {
                    // The taxes are signed to match the transaction total, whatever their stored
                    // sign. For example, a total of -115 with 15 of tax gives Invoiced -100 and
                    // tax -15, so InvoiceTotal gives back -115.
                    int sign = trans.TotalTransAmount.AmountIsNegative() ? -1 : 1;
                    // Only the absolute value of the summed tax is removed. Mixed-sign tax lines
                    // therefore net against each other here, and each line keeps its sign relative
                    // to that sum when added to GST or PST below.
                    decimal taxSum = trans.Taxes.Taxes.Sum(x => x.ComputedTax);
                    int taxSign = taxSum < 0 ? -1 : 1;
                    Invoiced -= sign * Math.Abs(taxSum);
                    foreach (TaxDetails taxes in trans.Taxes.Taxes)
                    {
                        // The HST is counted with the GST in the federal column. Every other tax
                        // goes to PST.
                        if (BTTax.IsGSTOrHST(taxes.GetTax(context).SystemId))
                        {
                            TaxGST += sign * taxSign * taxes.ComputedTax;
                        }
                        else
                        {
                            TaxPST += sign * taxSign * taxes.ComputedTax;
                        }
                    }
                }
                else
                {
                    Invoiced = trans.TotalTransAmount;
                }

                Payment = trans.TotalPayAmount;
            }
            else
            {
                Payment = trans.TotalPayAmount;
            }
        }

        /// <summary>Total des honoraires facturés à un poste comptable local autre pour les frais/taxes/droits</summary>
        public decimal Invoiced { get; set; }

        /// <summary>Taxe de vente fédérale</summary>
        public decimal TaxGST { get; set; }

        /// <summary>Taxe de vente provinciale</summary>
        public decimal TaxPST { get; set; }

        /// <summary> Total de la facture </summary>
        public decimal InvoiceTotal { get { return Invoiced + TaxGST + TaxPST; } }

        /// <summary>Intérêts des paiements reçus</summary>
        public decimal Interest { get; set; }

        /// <summary>Paiements reçus</summary>
        public decimal Payment { get; set; }

        /// <summary>Indique si des montants sont présents</summary>
        public bool IsEmpty
        {
            get
            {
                return Invoiced.AmountIsZero() &&
                       TaxGST.AmountIsZero() &&
                       TaxPST.AmountIsZero() &&
                       Interest.AmountIsZero() &&
                       Payment.AmountIsZero();
            }
        }

    }
}
