/*
 * Builds general-ledger entries for sub-ledger transactions and splits invoice amounts among
 * actors. CreateGLTransaction_FromRadiation turns a radiation transaction into a GL transaction.
 * It rebuilds the transaction's tax details from its applied details, credits the absolute total
 * to account 103, and debits fees, outlays and each tax's received account, posting any leftover
 * to fees or outlays. SyncGLTransaction replaces a GL transaction's postings only when the new set
 * differs. UpdateDistribution_ForInvoice rebuilds an invoice's per-actor distribution from its
 * activities' time entries, spreads fee adjustments by each actor's share of billed value, and
 * sends what cannot be spread to the actor from BTIntervenor.GetERD.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using Ionic.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace OBVATO.Core.BusinessTools.Ledger
{
    public static partial class BTSubLedgerTransaction
    {
        /// <summary>
        /// Needs a non-null transaction of type Radiation. The transaction itself is also changed:
        /// its Taxes list is replaced, tax amounts are stored negated, and MntFee and MntOutlay are
        /// set negative when nonzero. The last step posts the difference between the absolute total
        /// and the running sum of debits, so the debits are brought up or down to match the credit.
        /// </summary>
        public static GLTransaction CreateGLTransaction_FromRadiation(
           ClientTransaction trans
           )
        {
            //---------------------------
            // Check Requires Parameters
            //---------------------------
            Preconditions.Create()
             .Requires(trans != null, "SubLedgerTransaction is not defined")
             .Requires(trans.TransType == SubLedgerTransactionType.Radiation, "SubLedgerTransaction type is invalid")
           .Check();

            Context ctx = trans.Context;

            GLTransaction glTransaction = new GLTransaction(trans.Context);
            glTransaction.TransType = GLTransactionType.AR_Radiation;
            glTransaction.TransDate = trans.TransDate;
            if (trans.MatterRef.MatterTypeSystemId == 14) //Hack!!!!
                BTIntervenor.GetSupplier(trans.MatterRef);
            else
                BTIntervenor.GetClient(trans.MatterRef);

            glTransaction.Description = GetGLEntryDescription(trans, false, false, null);
            glTransaction.Reference = trans.Reference;


            // Only the magnitude is used, so the sign of the source total never changes which side
            // an account is posted to.
            decimal totalAmount = Math.Abs(trans.TotalTransAmount);
            // Starting from an empty list means step [4] below posts only the tax entries built in
            // this call.
            trans.Taxes = new TaxDetailsList { Taxes = new ObservableItemCollection<TaxDetails>() };

            //GST on fee and outlay
            decimal totalApplied_Tax1 = trans.AppliedDetails.Sum(x => x.Tax1Amount);

            //GST on fees only
            decimal totalApplied_Tax2 = trans.AppliedDetails.Sum(x => x.Tax2Amount);

            TaxGroup taxGroup = 
            BTTax.GetTaxGroup(TaxGroupTypeId.GSTPSTTaxes, trans.MatterRef, ctx);
            // With no tax group, or a NoTax group, no tax entries are made and totalAmount keeps
            // the taxes, so they end up counted in totalOutlay.
            if (taxGroup != null && taxGroup.Type.SystemId != TaxGroupTypeId.NoTax)
            {
                //Create Applied Tax Details
                foreach (var tax in taxGroup.Taxes)
                {
                   
                    // The Tax1 total is attached to every tax in the group that is not GST/HST,
                    // and the Tax2 total to every GST/HST tax. A tax whose total is zero gets no
                    // entry.
                    if (totalApplied_Tax1.AmountIsNotZero() &&
                        !BTTax.IsGSTOrHST(tax.Tax.SystemId)) //GST/HST and PST on Outlay
                    {
                        var td = new TaxDetails();
                        // The taxable base is the same for every entry. Example: total 113, Tax1
                        // 0, Tax2 13 gives a base of 100.
                        td.Amount = totalAmount - (totalApplied_Tax1 + totalApplied_Tax2);
                        td.SetTax(tax.Tax);
                        td.ComputedTax = totalApplied_Tax1;

                        trans.Taxes.Taxes.Add(td);
                    }
                    else if (totalApplied_Tax2.AmountIsNotZero() &&
                            BTTax.IsGSTOrHST(tax.Tax.SystemId)) //GST/HST ONLY on FEE
                    {
                        var td = new TaxDetails();
                        td.Amount = totalAmount - (totalApplied_Tax1 + totalApplied_Tax2);
                        td.SetTax(tax.Tax);
                        td.ComputedTax = totalApplied_Tax2;

                        trans.Taxes.Taxes.Add(td);
                    }
                }
                // Both tax totals are removed even when no tax in the group matched. Example: Tax2
                // is 13 but the group holds only a non-GST tax. No entry is made, totalAmount
                // drops to 100, fees 60 and outlay 40 are debited, and the 13 left over is added
                // to fees in the adjustment step.
                totalAmount -= (totalApplied_Tax1 + totalApplied_Tax2);
            }


            //[1] GL Account: 103 - Intervenor AR

            var totalFees = trans.AppliedDetails.Sum(x => x.FeeAmount);
            // Outlay is whatever part of the (net) amount is not fees.
            var totalOutlay = totalAmount - totalFees;
            decimal taxTotal = 0;

            // The credit carries the full absolute total, taxes included.
            glTransaction.ApplyAmount(
                 103,  trans.MatterRef.InfoBureauId,
                        Math.Abs(trans.TotalTransAmount), GLBalanceKind.Credit, true);


            //[2] GL Account: 500 - Fees
            if (totalFees.AmountIsNotZero())
            {
                // Sub-ledger amounts are kept negative, while the GL debit uses the magnitude.
                trans.MntFee = -Math.Abs(totalFees).AsAmount();
                glTransaction.ApplyAmount(
                           500,    trans.MatterRef.InfoBureauId,
                           Math.Abs(totalFees),  GLBalanceKind.Debit, true);
                // taxTotal is the running sum of every debit (fees, outlays and taxes), not only
                // of taxes.
                taxTotal += Math.Abs(totalFees.AsAmount());
            }

            //[3] GL Account: 501 - Outlays
            if (totalOutlay.AmountIsNotZero())
            {
                trans.MntOutlay = -Math.Abs(totalOutlay).AsAmount();
                glTransaction.ApplyAmount(
                           501, trans.MatterRef.InfoBureauId,
                           Math.Abs(totalOutlay), GLBalanceKind.Debit, true);
                taxTotal += Math.Abs(totalOutlay.AsAmount());
            }

            //[4] GL Account: Taxes
            foreach (var tax in trans.Taxes.Taxes)
            {
                // Every entry built above carries a nonzero ComputedTax, so each one is posted
                // here. Its stored Amount and ComputedTax become negative, matching the sign of
                // MntFee and MntOutlay.
                if (tax.ComputedTax.AmountIsNotZero())
                {
                    tax.Amount = -tax.Amount.AsAmount();
                    tax.ComputedTax = -tax.ComputedTax.AsAmount();
                    // The debit goes to the tax's received GL account. When that account id is
                    // null, GetValueOrDefault passes 0.
                    glTransaction.ApplyAmount(GLAccountCreator.Instance.Create(tax.GetTax(ctx).ReceivedGLAccountId.GetValueOrDefault(), trans.Context), Math.Abs(tax.ComputedTax), GLBalanceKind.Debit, true);
                    taxTotal += Math.Abs(tax.ComputedTax);
                }
            }

            //Adjustment if Neccessary
            taxTotal = Math.Abs(trans.TotalTransAmount) - taxTotal;
            // The remainder may be positive or negative. Example: a total of 113 against debits of
            // 60 + 40 + 13 leaves 0, so nothing more is posted.
            if (taxTotal.AmountIsNotZero())
            {
                // The remainder goes to fees when there are fees, otherwise to outlays. The
                // matching Mnt field moves by the same amount with the sub-ledger sign.
                if (totalFees.AmountIsNotZero()) {
                    trans.MntFee += -taxTotal;
                    glTransaction.ApplyAmount(
                           500, trans.MatterRef.InfoBureauId,
                                  taxTotal, GLBalanceKind.Debit, true);
                }
                else {
                    trans.MntOutlay += -taxTotal;
                    glTransaction.ApplyAmount(
                           501, trans.MatterRef.InfoBureauId,
                                  taxTotal, GLBalanceKind.Debit, true);
                }
            }

            return glTransaction;
        }

        /// <summary>
        /// Leaves glTrans untouched when both sets hold the same postings in any order, compared by
        /// account, credit and debit. Otherwise it replaces the postings with the new ones.
        /// </summary>
        public static void SyncGLTransaction(GLTransaction glTrans, GLPostingCollection newPostings)
        {

            //Check if exact same GLExpense Account Postings
            bool _isEqual = (glTrans.Postings.Count == newPostings.Count);
            // Each existing posting's matches are counted on both sides. With equal counts, an
            // equal number of matches for every existing posting leaves no room for other postings
            // in the new set. Example: old [A debit 100, B credit 100] against the same two
            // postings in reverse order counts as equal.
            if (_isEqual)
                foreach (var expensePosting in glTrans.Postings)
                {
                    //get matching posting
                    int expPostacct = glTrans.Postings.Count(x =>
                        x.AccountId == expensePosting.AccountId &&
                        x.Credit.AmountEqual(expensePosting.Credit) &&
                        x.Debit.AmountEqual(expensePosting.Debit));
                    int newPostacct = newPostings.Count(x =>
                        x.AccountId == expensePosting.AccountId &&
                        x.Credit.AmountEqual(expensePosting.Credit) &&
                        x.Debit.AmountEqual(expensePosting.Debit));

                    _isEqual = (expPostacct == newPostacct);
                    if (!_isEqual)
                        break;
                }

            if (_isEqual)
                return;

            // The new posting objects themselves are moved in and pointed at this transaction's
            // Id.
            glTrans.Postings.Clear();
            foreach (GLPosting posting in newPostings)
            {
                posting.TransactionId = glTrans.Id;
                glTrans.Postings.Add(posting);
            }
        }

        /// <summary>
        /// Clears and rebuilds Distribution on each call. Activities with a nonzero amount add
        /// hours and billed value per actor and produce fee adjustments. Zero-amount activities add
        /// hours and, in hourly mode, write their full value off. Adjustments that cannot be tied
        /// to an actor are pooled and spread at the end.
        /// </summary>
        public static void UpdateDistribution_ForInvoice(ClientTransaction invoice,
          IEnumerable<Activity> activities)
        {
            invoice.Distribution.Clear();

            // Definition ids are looked up by system id. A definition that is not found is left
            // out, so its activities are handled as ordinary ones.
            List<int> adminAdjustment = new List<int>();
            ActivityDefinition actDefinition = BTActivityDefinition.GetActivityDefinition(14, invoice.Context);
            if (actDefinition != null)
                adminAdjustment.Add(actDefinition.Id);
            actDefinition = BTActivityDefinition.GetActivityDefinition(15, invoice.Context);
            if (actDefinition != null)
                adminAdjustment.Add(actDefinition.Id);

            #region AdministrativeAdjustment_FeeOutlay
            //feeOutlayAdjustment
            List<int> feeOutlayAdjustment = new List<int>();
            actDefinition = BTActivityDefinition.GetActivityDefinition(18, invoice.Context);
            if (actDefinition != null)
                feeOutlayAdjustment.Add(actDefinition.Id);
            actDefinition = BTActivityDefinition.GetActivityDefinition(19, invoice.Context);
            if (actDefinition != null)
                feeOutlayAdjustment.Add(actDefinition.Id);
            #endregion


            // adminTotal ends up on the ERD actor; adjustmentTotal is spread across actors by
            // billed value.
            decimal adminTotal = 0;
            decimal adjustmentTotal = 0;
            if (activities != null)
            {
                foreach (Activity _act in activities)
                {
                    decimal _amt = _act.Amount ?? 0;
                    if (_amt.AmountIsNotZero())
                    {
                        // Both adjustment lists are handled alike: the whole amount joins the pool
                        // and no actor line is touched.
                        if (adminAdjustment.Contains(_act.DefinitionId))
                        {
                            adjustmentTotal += _amt;
                        }
                        else if (feeOutlayAdjustment.Contains(_act.DefinitionId))
                        {
                            adjustmentTotal += _amt;
                        }
                        else if (!_act.Definition.IsOutlay)
                        {

                            decimal renderedAmount = _act.ComputedAmount;
                            decimal feeAmount = _act.Amount.GetValueOrDefault();
                            // Under flat rate the invoiced amount is replaced by the rendered
                            // amount, which makes the adjustment zero. For a WIP cancellation the
                            // fee is 0, so the adjustment is the negative of the rendered amount.
                            if (PricingModeIds.IsFlatRate(_act.Matter.PricingModeSystemId))
                            {
                                feeAmount = (invoice.TransType == SubLedgerTransactionType.CancelWIP) ? 0 : renderedAmount;
                            }

                            // Hourly example: rendered 1000 and Amount 800 give an adjustment of
                            // -200.
                            decimal _adjustmentAmount = feeAmount - renderedAmount;

                            // An activity without time entries has no actor to charge, so its
                            // adjustment joins the pool.
                            if (_act.TimeEntries.Count == 0) //non-time entry (probably a Flat Rate)
                            {
                                adjustmentTotal += _adjustmentAmount;
                            }
                            else
                            {
                                // Each actor has one distribution line, shared across all
                                // activities.
                                foreach (var actorEntries in _act.TimeEntries.GroupBy(x => x.ActorId))
                                {
                                    ActivityTime timeEntry = actorEntries.First();

                                    //Add To Distribution
                                    var actor = invoice.Distribution.FirstOrDefault(x => x.ActorId == timeEntry.ActorId);
                                    if (actor == null)
                                    {
                                        actor = new SubLedgerDistribution(invoice.Context);
                                        actor.ActorId = timeEntry.ActorId;
                                        actor.TransactionRef = invoice;
                                        invoice.Distribution.Add(actor);
                                    }


                                    actor.BilledHour += actorEntries.Sum(x => x.ElapsedTime);
                                    // Billed value is elapsed time times the entry's fee rate. It
                                    // stays unrounded until the rounding pass after the loop.
                                    actor.BilledHourMnt += actorEntries.Sum(x => x.ElapsedTime * x.FeeRate);


                                    if (_adjustmentAmount.AmountIsNotZero())
                                    {
                                        // Flat-rate activities outside WIP cancellation have a
                                        // zero adjustment, so only hourly mode and flat-rate WIP
                                        // cancellation reach these branches.
                                        if (!PricingModeIds.IsFlatRate(_act.Matter.PricingModeSystemId))  //Hourly Mode
                                        {
                                            if (renderedAmount.AmountIsZero())
                                            {
                                                // With nothing rendered, the adjustment is split
                                                // evenly among the distinct actors. Example: 90 over
                                                // three actors gives 30 each.
                                                actor.BilledAjustementMnt += _adjustmentAmount / (decimal)_act.TimeEntries.Select(x => x.ActorId).Distinct().Count();
                                            }
                                            else
                                            {
                                                // Each actor's share is proportional to their billed
                                                // value. Example: A has 6h at 100 (600), B has 4h at
                                                // 100 (400), rendered is 1000 and the adjustment is
                                                // -200, so A gets -120 and B gets -80.
                                                actor.BilledAjustementMnt +=
                                                _adjustmentAmount * actorEntries.Sum(x => x.ElapsedTime * x.FeeRate) / renderedAmount;
                                            }
                                        }
                                        else if (invoice.TransType == SubLedgerTransactionType.CancelWIP) //Flatrate & WIP Cancellation
                                        {
                                            actor.BilledAjustementMnt +=
                                           _adjustmentAmount * actorEntries.Sum(x => x.ElapsedTime * x.FeeRate) / renderedAmount;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // A zero-amount non-outlay activity still counts its hours, using only
                        // entries with nonzero time. Outlay activities contribute nothing.
                        if (!_act.Definition.IsOutlay)
                        {
                            foreach (var actorEntries in _act.TimeEntries.Where(x => x.ElapsedTime != 0).GroupBy(x => x.ActorId))
                            {
                                ActivityTime timeEntry = actorEntries.First();

                                //Add To Distribution
                                var actor = invoice.Distribution.FirstOrDefault(x => x.ActorId == timeEntry.ActorId);
                                if (actor == null)
                                {
                                    actor = new SubLedgerDistribution(invoice.Context);
                                    actor.ActorId = timeEntry.ActorId;
                                    actor.TransactionRef = invoice;
                                    invoice.Distribution.Add(actor);
                                }

                                actor.BilledHour += actorEntries.Sum(x => x.ElapsedTime);
                                actor.BilledHourMnt += actorEntries.Sum(x => x.ElapsedTime * x.FeeRate);

                                if (!PricingModeIds.IsFlatRate(_act.Matter.PricingModeSystemId))  //Hourly Mode
                                {
                                    // In hourly mode the full value is written off, so the actor's
                                    // net for this activity is zero. Example: 2h at 150 adds 300
                                    // of value and -300 of adjustment.
                                    actor.BilledAjustementMnt -= actorEntries.Sum(x => x.ElapsedTime * x.FeeRate);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // With no activities, all of the invoice's fees go to the administrative amount.
                adminTotal = invoice.AllFees;
            }

            // Values are rounded before they serve as weights for the pool split.
            foreach (var actorLog in invoice.Distribution)
                actorLog.BilledHourMnt = actorLog.BilledHourMnt.AsAmount();

            // totalHour is a sum of money values, not of hours.
            decimal totalHour = invoice.Distribution.Sum(x => x.BilledHourMnt);
            // This reads invoice.InvoicedActivities, not the activities argument. Flat-rate
            // rendered amounts are taken out of the pool, except for WIP cancellation.
            decimal flatRateAdjustment = invoice.InvoicedActivities
                .Where(x => !x.Definition.IsOutlay && PricingModeIds.IsFlatRate(x.Matter.PricingModeSystemId)).Sum(x => x.ComputedAmount);

            if (invoice.TransType != SubLedgerTransactionType.CancelWIP)
                adjustmentTotal -= flatRateAdjustment;

            if (adjustmentTotal.AmountIsNotZero())
            {
                // With no billed value to weight by, the whole pool moves to the administrative
                // amount.
                if (totalHour.AmountIsZero())
                {
                    adminTotal += adjustmentTotal;
                }
                else //Distribute among actors
                {
                    foreach (var actorLog in invoice.Distribution)
                    {
                        // Each share is rounded on its own. Example: -50 over values of 600 and
                        // 400 gives -30 and -20.
                        actorLog.BilledAjustementMnt += (adjustmentTotal * (actorLog.BilledHourMnt / totalHour)).AsAmount();
                    }
                }
            }

            if (adminTotal.AmountIsNotZero() && BTIntervenor.GetERD(invoice.MatterRef) != null)
            {
                // The administrative amount goes to the actor returned by BTIntervenor.GetERD, and
                // a distribution line is created for that actor if missing. A matter with no ERD
                // leaves it unassigned.
                int erActorId = BTIntervenor.GetERD(invoice.MatterRef).ActorId;

                var actor = invoice.Distribution.FirstOrDefault(x => x.ActorId == erActorId);
                if (actor == null)
                {
                    actor = new SubLedgerDistribution(invoice.Context);
                    actor.ActorId = erActorId;
                    actor.TransactionRef = invoice;
                    invoice.Distribution.Add(actor);
                }
                actor.BilledAjustementMnt += adminTotal;
            }
        }
    }
}
