/*
 * Builds one line of a deposit report from a single sub-ledger transaction: date, matter, client,
 * reference, description and an amount placed in the Cash or Check column according to the
 * transaction mode. Matter and client come from the transaction's matter unless it is an external
 * payment. The amount then depends on the kind of transaction: trust advances read the linked GL
 * transaction, client payments add up their linked transactions, and everything else uses the
 * transaction's own totals. RpGLDeposit creates one row per transaction and adds up the two
 * columns.
 */
using System;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities.Extensions;
namespace OBVATO.Reporting
{
    public class RpDepositRow
    {
        public RpDepositRow(SubLedgerTransaction trans)
        {
            Id = trans.Id;
            decimal amout = 0;
            // A transaction without a date is shown with today's date.
            Date = trans.TransDate.GetValueOrDefault(DateTime.Today);
            Description = trans.Description;
            if (trans.TransType != SubLedgerTransactionType.ExternalPayment)
            {
                MatterNumber = trans.MatterRef?.Number;
                MatterDesc = trans.MatterRef?.Description;
                // The client is the first intervenor on the matter whose role is one of the client
                // roles; with no such intervenor, or one without an actor, the name is empty
                // rather than null.
                if (BTMatter.GetIntervenorFromMatterBySystemId(trans.MatterRef,IntervenorRoleSystemIds.ClientsRoleIds).FirstOrDefault() is { } interv && interv.Actor != null)
                    ClientName = interv.Actor.DisplayName;
                else
                    ClientName = "";
            }
            else
            {
                // External payments have no matter, so the matter columns are blanked and the
                // client column carries a label instead.
                ClientName = CoreStrings.TxtExternalPayment;
                MatterNumber = "";
                MatterDesc = "";
            }

            // The reference is shown as the check number whatever the transaction mode.
            CheckNumber = trans.Reference;
            if (trans is TrustTransaction && trans.TransType == SubLedgerTransactionType.TrustAdvance)
            {
                // deposit trust
                if (trans.GLTransactionRef != null && trans.GLTransactionRef.Postings.Any())
                {
                    // The amount is the absolute credit of the first GL posting, so a credit of
                    // -250 shows as 250; the GL transaction's description replaces the sub-ledger
                    // one.
                    amout = Math.Abs(trans.GLTransactionRef.Postings.FirstOrDefault().Credit);
                    Description = trans.GLTransactionRef.Description;
                }

                var related = BTSubLedgerTransaction.GetLinkedTrustTransactions((TrustTransaction)trans);
                // With more than one linked trust transaction the row spans several matters, so
                // client and matter description are cleared and the matter numbers are joined in
                // the order returned, e.g. "1001, 1002".
                if (related != null && related.Count() > 1)
                {
                    MatterDesc = "";
                    ClientName = "";
                    MatterNumber = string.Join(", ", related.Select(x => x.MatterRef.Number).ToArray());
                }
            }
            else if (trans is ClientTransaction && trans.TransType == SubLedgerTransactionType.Payment)
            {
                // For client payments with linked transactions, the payer becomes the client,
                // matter numbers are de-duplicated and sorted, and the amount is the absolute
                // value of the summed pay amounts, e.g. 100 and -30 give 70; with no links the
                // amount stays 0.
                var related = BTSubLedgerTransaction.GetLinkedTransactions((SubLedgerTransaction)(trans as ClientTransaction));
                if (related != null && related.Any())
                {
                    MatterDesc = "";
                    ClientName = trans.ActorRef.DisplayName;
                    MatterNumber = string.Join(", ",
                        related.Select(x => x.MatterRef.Number).Distinct().OrderBy(x => x).ToArray());
                    amout = Math.Abs(related.Sum(x => x.TotalPayAmount));
                }
            }
            else
            {
                // The pay amount is used when it is not zero; otherwise the total transaction
                // amount is used, both as absolute values.
                amout = trans.TotalPayAmount.AmountIsNotZero()
                    ? Math.Abs(trans.TotalPayAmount)
                    : Math.Abs(trans.TotalTransAmount);
            }

            // Modes other than cash or check leave both columns at zero, so such a row adds
            // nothing to the deposit totals.
            if (trans.TransMode == SubLedgerTransactionMode.Cash)
                Cash = amout;
            else if (trans.TransMode == SubLedgerTransactionMode.Check)
                Check = amout;
        }

        public int Id { get; set; }
        public DateTime Date { get; set; }
        public string MatterNumber { get; set; }
        public string MatterDesc { get; set; }
        public string ClientName { get; set; }
        public string CheckNumber { get; set; }
        public string Description { get; set; }
        public decimal Cash { get; set; }
        public decimal Check { get; set; }
    }
}
