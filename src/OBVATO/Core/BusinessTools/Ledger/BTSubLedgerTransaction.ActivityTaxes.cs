/*
 * Computes sales taxes on billable activities, builds client invoices from those activities and
 * classifies sub-ledger transaction types. ComputeActivitiesTaxes drops zero-amount activities and
 * resolves the matter's tax group and division. It then splits the activities into four groups by
 * their IsLegalFees and IsOutlay flags, runs ComputeGroupedActivitiesTax on each group and merges
 * the results by tax id. ComputeGroupedActivitiesTax picks each activity's tax group through
 * GetActivityTaxGroup and handles one negative adjustment activity apart from the others.
 * TaxesFromTotal and TaxesFromTotalTaxGroup go the other way, splitting a tax-included amount
 * through TaxGroup.Reverse, and CreateInvoiceFromActivities totals the same four groups, posts
 * them and the taxes to a GL transaction and links the activities to the new transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools.Ledger {
    public static partial class BTSubLedgerTransaction {
        #region Activity Taxes

        /// <summary>
        /// Computes the taxes of the taxable activities, summed by tax.
        /// </summary>
        /// <param name="activities">List of activities.</param>
        /// <param name="matter">Matter</param>
        /// <param name="date">Effective date</param>
        /// <param name="round">If true, the computed taxes are rounded as amounts.</param>
        public static IEnumerable<TaxDetails> ComputeActivitiesTaxes(IEnumerable<Activity> activities, Matter matter, DateTime date, bool round = true) {
            // Holds one entry per tax id across all four groups; it is returned empty when nothing
            // is taxable or the matter has no taxing group.
            List<TaxDetails> details = new List<TaxDetails>();

            TaxGroup taxGroup = null;
            // Get the corresponding tax group.
            
            IEnumerable<Activity> taxableActivities = new List<Activity>(activities.Where(x => x.InvoicableAmount.AmountIsNotZero()));
            // Activities with a zero invoicable amount are filtered out before anything else, so
            // an empty or all-zero input returns an empty list without looking up the tax group.
            if (taxableActivities.Count() == 0) {
                return details;
            }
            taxGroup = BTTax.GetTaxGroup(matter);
            // A missing group and a group of type NoTax both mean no taxes at all.
            if (taxGroup == null || taxGroup.Type.SystemId == TaxGroupTypeId.NoTax) {
                return details;
            }
            // The context and the tax division are shared by all four group computations and by
            // the tax-id lookups in the merge below.
            Context context = matter.Context;
            // Fetch the division to use for tax calculation. 
            Division division = BTTax.GetTaxDivision(context, matter);
            // Compute the taxes for all activities.
            // We need to split the list into separate chunks to apply the same rounding as everywhere else in the system.
            //     --> Client feels (profit)
            //     --> Client outlays (all others)
            //     --> Third feels (profit)
            //     --> Third outlays (all others)
            var credits = ComputeGroupedActivitiesTax(context, taxGroup, division, date, taxableActivities.Where(x => x.Definition.IsLegalFees && !x.Definition.IsOutlay));
            var feels = ComputeGroupedActivitiesTax(context, taxGroup, division, date, taxableActivities.Where(x => !x.Definition.IsLegalFees && !x.Definition.IsOutlay));
            var thirdFeels = ComputeGroupedActivitiesTax(context, taxGroup, division, date, taxableActivities.Where(x => x.Definition.IsLegalFees && x.Definition.IsOutlay));
            var thirdOutlays = ComputeGroupedActivitiesTax(context, taxGroup, division, date, taxableActivities.Where(x => !x.Definition.IsLegalFees && x.Definition.IsOutlay));
            // The four groups are disjoint and cover every combination of IsLegalFees and
            // IsOutlay, so each taxable activity is counted in exactly one; a group with no
            // activities contributes nothing. Entries are matched by tax id, so a tax computed as
            // 13.00 in one group and 6.50 in another becomes a single entry of 19.50.
            foreach (var taxDetail in credits.Concat(feels).Concat(thirdFeels).Concat(thirdOutlays)) {
                var tt = details.FirstOrDefault(x => x.GetTax(context).Id == taxDetail.GetTax(context).Id);
                if (tt == null) {
                    tt = new TaxDetails();
                    tt.SetTax(taxDetail.GetTax(context));
                    details.Add(tt);
                }
                tt.Amount += taxDetail.Amount;
                tt.ComputedTax += taxDetail.ComputedTax;
            }
            
            // Only ComputedTax is rounded, and only after merging, so rounding is applied once to
            // each merged total rather than to each group's share; Amount stays as summed.
            if (round) {
                foreach (var t in details) {
                    t.ComputedTax = t.ComputedTax.AsAmount();
                }
            }
            return details;
        }

        /// <summary>
        /// Computes taxes for one group of activities and merges them by tax id. An adjustment
        /// activity that is negative while the other activities sum to a positive amount is taken
        /// out of the main loop; its own taxes are computed apart and then applied to the merged
        /// totals by the two passes at the end. An adjustment that fails this test stays in the
        /// list and is taxed like an ordinary activity.
        /// </summary>
        public static IEnumerable<TaxDetails> ComputeGroupedActivitiesTax(Context context, TaxGroup clientTaxGroup, Division division,
            DateTime date, IEnumerable<Activity> activities) {
            List<TaxDetails> details = new List<TaxDetails>();
            // Empty input returns an empty list before the adjustment definitions are looked up.
            if (!activities.Any()) { return details; }
            //Taking the adjustment, if there is
            int[] adjusts = BTActivityDefinition.GetAjustementDefinitionIds(context);
            TaxGroup taxGroup = null;
            IEnumerable<TaxDetails> adjustDetails = null;
            // Only the first activity whose definition id is an adjustment definition is treated
            // as the adjustment; any later ones are taxed as ordinary activities.
            Activity adjustement = activities.FirstOrDefault(x => adjusts.Contains(x.DefinitionId));
            //If the adjustment is a deduction, its taxes are computed apart from the rest of the activities
            if (adjustement != null  && adjustement.InvoicableAmount.AmountIsNegative(false)
                && activities.Where(x => x.Id != adjustement.Id).Sum(x => x.InvoicableAmount).AmountIsPositive(false)) {
                    // activities is a deferred query from here on, so the loop and the
                    // taxableTotal sum below both exclude the adjustment.
                    activities =  activities.Where(x => x.Id != adjustement.Id);
                taxGroup = GetActivityTaxGroup(clientTaxGroup, division, adjustement.Definition);
                // When the adjustment's definition yields no tax group, adjustDetails becomes an
                // empty list rather than null, so the end passes still run but the first one has
                // nothing to iterate.
                if (taxGroup != null) {
                    adjustDetails = taxGroup.Compute(adjustement.InvoicableAmount, date);
                } else {
                    adjustDetails = new List<TaxDetails>();
                }

            }
            // An activity whose definition yields no tax group is skipped and adds nothing, not
            // even to Amount.
            foreach (Activity act in activities) {
                decimal amount = act.InvoicableAmount;
                //Taking the correct tax group for the activity
                taxGroup = GetActivityTaxGroup(clientTaxGroup, division, act.Definition);
                if (taxGroup != null) {
                    //Computing taxes for the activity and add it to the total
                    foreach (var taxDetail in taxGroup.Compute(amount, date)) {
                        var tt = details.FirstOrDefault(x => x.GetTax(context).Id == taxDetail.GetTax(context).Id);
                        if (tt == null) {
                            tt = new TaxDetails();
                            tt.SetTax(taxDetail.GetTax(context));
                            details.Add(tt);
                        }
                        tt.Amount += taxDetail.Amount;
                        tt.ComputedTax += taxDetail.ComputedTax;
                    }
                }
            }
            //If we have an adjustment, we compute the step one more time with the whole taxables
            if (adjustDetails != null) {
                // Sum of the non-adjustment activities only; for example, activities of 1000 and
                // 500 give 1500.
                decimal taxableTotal = activities.Sum(x => x.InvoicableAmount);
                // If this is null, adjustDetails is the empty list built above, so the loop body
                // that calls taxGroup.Compute never runs.
                taxGroup = GetActivityTaxGroup(clientTaxGroup, division, adjustement.Definition);
                // For each tax of the adjustment there are three cases. If its magnitude does not
                // exceed the tax's pre-total Amount, its negative Amount and ComputedTax are
                // added. If it exceeds the pre-total but not taxableTotal, the entry is zeroed. If
                // it exceeds both, the entry is replaced by the taxes on adjustment plus
                // taxableTotal. With a pre-total and taxableTotal of 1500, an adjustment of -200
                // is simply added, while -2000 gives the result of Compute(-500).
                foreach (var taxDetail in adjustDetails) {
                    var tt = details.FirstOrDefault(x => x.GetTax(context).Id == taxDetail.GetTax(context).Id);
                    if (tt == null) {
                        tt = new TaxDetails();
                        tt.SetTax(taxDetail.GetTax(context));
                        details.Add(tt);
                    }
                    //if the adjustment is higher than the tax pre-total, the tax total should be 0
                    if (Math.Abs(adjustement.InvoicableAmount).AmountIsMore(tt.Amount)) {
                        //if the adjustment is higher than the taxable total, 
                        //the tax total must be the same as without the adjustment
                        if (Math.Abs(adjustement.InvoicableAmount).AmountIsMore(taxableTotal)) {
                            var det = taxGroup.Compute(adjustement.InvoicableAmount + taxableTotal, date)
                                .FirstOrDefault(x => x.GetTax(context).Id == taxDetail.GetTax(context).Id);
                            tt.Amount = det.Amount;
                            tt.ComputedTax = det.ComputedTax;
                        } else {
                            tt.Amount = decimal.Zero;
                            tt.ComputedTax = decimal.Zero;
                        }
                    } else {
                        tt.Amount += taxDetail.Amount;
                        tt.ComputedTax += taxDetail.ComputedTax;
                    }
                }
                //if the adjustment is higher than the taxable total, the tax total must be deducted of the adjustment difference
                //to avoid substracting taxes twice
                taxGroup = GetActivityTaxGroup(clientTaxGroup, division, adjustement.Definition);
                if (taxGroup != null) {
                    // Runs over every merged tax, including taxes that the adjustment's group does
                    // not contain. diff is the part of taxableTotal not covered by the tax's
                    // current Amount. When the adjustment's magnitude exceeds diff, the entry is
                    // zeroed if the magnitude also exceeds taxableTotal, and otherwise the taxes
                    // on adjustment plus diff are added. Example: taxableTotal 1500 and a tax
                    // Amount of 300 give diff 1200; an adjustment of -1300 exceeds 1200 but not
                    // 1500, so the taxes from Compute(-100) are added.
                    foreach (var tax in details) {
                        //Adding the difference between de adjustment and the taxable total computed earlier
                        decimal diff = taxableTotal - tax.Amount;
                        if (Math.Abs(adjustement.InvoicableAmount).AmountIsMore(diff)) {
                            //if the adjustment is higher than the taxable total, 
                            //the tax total must be the same as without the adjustment
                            if (Math.Abs(adjustement.InvoicableAmount).AmountIsMore(taxableTotal)) {
                                tax.Amount = decimal.Zero;
                                tax.ComputedTax = decimal.Zero;
                            } else {
                                var det = taxGroup.Compute(adjustement.InvoicableAmount + diff, date)
                                    .FirstOrDefault(x => x.GetTax(context).Id == tax.GetTax(context).Id);
                                tax.Amount += det.Amount;
                                tax.ComputedTax += det.ComputedTax;
                            }   
                        }
                    }
                }
            }
            return details;
        }

        /// <summary>
        /// Chooses the tax group for one activity from the client's group and the definition's
        /// group type. A side counts as NoTax when its group or type is missing, and the definition
        /// also counts as NoTax when it is not taxable; either side being NoTax gives null. A
        /// definition of type GSTPSTTaxes, or of the client's own type, uses the client group. A
        /// client group of type GSTPSTTaxes paired with a definition of another type X gets the
        /// division's group of type X. Every other pairing gives null.
        /// </summary>
        private static TaxGroup GetActivityTaxGroup(TaxGroup clientTaxGroup, Division division, ActivityDefinition definition) {
            int clientTaxGroupType = TaxGroupTypeId.NoTax;
            if (clientTaxGroup != null && clientTaxGroup.Type != null) {
                clientTaxGroupType = clientTaxGroup.Type.SystemId;
            }
            int defTaxGroupType = TaxGroupTypeId.NoTax;
            if (definition != null && definition.IsTaxable && definition.TaxGroupType != null) {
                defTaxGroupType = definition.TaxGroupType.SystemId;
            }
            if (clientTaxGroupType != TaxGroupTypeId.NoTax && defTaxGroupType != TaxGroupTypeId.NoTax) {
                if (defTaxGroupType == TaxGroupTypeId.GSTPSTTaxes
                    || defTaxGroupType == clientTaxGroupType) {
                    return clientTaxGroup;
                }
                if (clientTaxGroupType == TaxGroupTypeId.GSTPSTTaxes) {
                    // The lookup uses the client group's context together with the division
                    // resolved in ComputeActivitiesTaxes.
                    return BTTax.GetTaxGroup(definition.TaxGroupType, division, clientTaxGroup.Context);
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Reverse splits a tax-included amount into its taxes and the pre-tax amount.
        /// amountBeforeTaxes is zeroed first, so a null or NoTax group returns an empty list and
        /// leaves it at 0, not at the input amount.
        /// </summary>
        public static IEnumerable<TaxDetails> TaxesFromTotalTaxGroup(decimal amountAfterTaxes, ref decimal amountBeforeTaxes,  TaxGroup taxGroup, DateTime date) {
            amountBeforeTaxes = 0;
            IEnumerable<TaxDetails> taxCompute = new List<TaxDetails>();
            if (taxGroup == null || taxGroup.Type.SystemId == TaxGroupTypeId.NoTax) { return taxCompute; }

            taxCompute = taxGroup.Reverse(amountAfterTaxes, date, out amountBeforeTaxes);
            return taxCompute;
        }        
        /// <summary>
        /// amount is passed in tax-included and is replaced by the pre-tax amount only when the
        /// matter has a tax group that taxes. Without one it is left unchanged and no taxes are
        /// returned.
        /// </summary>
        public static IEnumerable<TaxDetails> TaxesFromTotal(ref decimal amount, DateTime date, Matter matter) {
            IEnumerable<TaxDetails> taxCompute = new List<TaxDetails>();
            // Get the corresponding tax group.
            
            TaxGroup taxGroup = BTTax.GetTaxGroup(matter);
            if (taxGroup != null && taxGroup.Type.SystemId != TaxGroupTypeId.NoTax) {
                decimal amountbeforetaxese;
                amountbeforetaxese = 0;
                // Inside this branch the group is known to tax, so TaxesFromTotalTaxGroup passes
                // its own check and the local receives the reversed pre-tax value before it is
                // copied into amount.
                taxCompute = TaxesFromTotalTaxGroup(amount, ref amountbeforetaxese, taxGroup, date);
                amount = amountbeforetaxese;
            }
            return taxCompute;
        }



        #region Transaction and Payment Types
        /// <summary>
        /// True for the listed types and also for any type that TransactionTypeCanBeNegative
        /// rejects. Payment, which cannot be negative, can therefore be positive. Credit and
        /// Refund, which can be negative and are not listed here, cannot be positive. Interest,
        /// Adjustment, Provision and the three invoice types accept both signs.
        /// </summary>
        public static bool TransactionTypeCanBePositive(SubLedgerTransactionType ct) {
            return ct == SubLedgerTransactionType.Provision || ct == SubLedgerTransactionType.Interest
                || ct == SubLedgerTransactionType.Adjustment || ct == SubLedgerTransactionType.Invoice
                || ct == SubLedgerTransactionType.ProvisionalInvoice || ct == SubLedgerTransactionType.InvoiceAccounting
                || ct == SubLedgerTransactionType.CancelWIP
                || !TransactionTypeCanBeNegative(ct);
        }
        /// <summary>
        /// Types listed here may carry a negative amount; every other type counts as positive-only
        /// through TransactionTypeCanBePositive.
        /// </summary>
        public static bool TransactionTypeCanBeNegative(SubLedgerTransactionType ct) {
            return ct == SubLedgerTransactionType.Credit || ct == SubLedgerTransactionType.Interest
                || ct == SubLedgerTransactionType.Adjustment || ct == SubLedgerTransactionType.NSF
                || ct == SubLedgerTransactionType.Radiation || ct == SubLedgerTransactionType.Refund
                || ct == SubLedgerTransactionType.Provision || ct == SubLedgerTransactionType.SupplierCredit
                || ct == SubLedgerTransactionType.SupplierRefund || ct == SubLedgerTransactionType.Invoice
                || ct == SubLedgerTransactionType.ProvisionalInvoice || ct == SubLedgerTransactionType.InvoiceAccounting;
        }
        /// <summary>
        /// Billing-side types. This method and TransactionTypeIsPayment share no type, and
        /// Provision and FakeInvoice belong to neither.
        /// </summary>
        public static bool TransactionTypeIsFacturation(SubLedgerTransactionType ct) {
            return ct == SubLedgerTransactionType.Credit || ct == SubLedgerTransactionType.Invoice
                || ct == SubLedgerTransactionType.ProvisionalInvoice || ct == SubLedgerTransactionType.InvoiceAccounting
                || ct == SubLedgerTransactionType.CreditAccounting
                || ct == SubLedgerTransactionType.Interest
                || ct == SubLedgerTransactionType.Radiation || ct == SubLedgerTransactionType.TrustAdvance
                || ct == SubLedgerTransactionType.SupplierPurchase
                || ct == SubLedgerTransactionType.SupplierCredit || ct == SubLedgerTransactionType.CancelWIP
                || ct == SubLedgerTransactionType.ExpenseAccount || ct == SubLedgerTransactionType.ExpenseAccountDraft;
        }
        /// <summary>
        /// Adjustment counts as a payment here and not as billing, although both sign checks accept
        /// it.
        /// </summary>
        public static bool TransactionTypeIsPayment(SubLedgerTransactionType ct) {
            return ct == SubLedgerTransactionType.Payment || ct == SubLedgerTransactionType.MultiPayment
                || ct == SubLedgerTransactionType.ExternalPayment
                || ct == SubLedgerTransactionType.Adjustment
                || ct == SubLedgerTransactionType.Refund || ct == SubLedgerTransactionType.NSF
                || ct == SubLedgerTransactionType.SupplierPayment || ct == SubLedgerTransactionType.ExpenseAccountPayment
                || ct == SubLedgerTransactionType.SupplierRefund || ct == SubLedgerTransactionType.TrustWithdraw;
        }
        /// <summary>
        /// Each of these getters builds a new array on every call, so a caller may change the
        /// returned array without affecting later callers. This array lists sixteen client-side
        /// types and contains every entry of InvoiceTransactionTypes.
        /// </summary>
        public static SubLedgerTransactionType[] ClientTransactionTypes {
            get {
                return new SubLedgerTransactionType[] { SubLedgerTransactionType.Credit,
                                                        SubLedgerTransactionType.Interest,
                                                        SubLedgerTransactionType.Invoice,
                                                        SubLedgerTransactionType.ProvisionalInvoice,
                                                        SubLedgerTransactionType.InvoiceAccounting,
                                                        SubLedgerTransactionType.CreditAccounting,
                                                        SubLedgerTransactionType.NSF,
                                                        SubLedgerTransactionType.Payment,
                                                        SubLedgerTransactionType.MultiPayment,
                                                        SubLedgerTransactionType.Provision,
                                                        SubLedgerTransactionType.Radiation,
                                                        SubLedgerTransactionType.Refund,
                                                        SubLedgerTransactionType.FakeInvoice,
                                                        SubLedgerTransactionType.CancelWIP,
                                                        SubLedgerTransactionType.ExternalPayment,
                                                        SubLedgerTransactionType.Adjustment };
            }
        }
        public static SubLedgerTransactionType[] TrustTransactionTypes {
            get {
                return new SubLedgerTransactionType[] { SubLedgerTransactionType.TrustAdvance,
                                                        SubLedgerTransactionType.TrustWithdraw };
            }
        }
        /// <summary>
        /// ExpenseAccountTypes contains a subset of these entries.
        /// </summary>
        public static SubLedgerTransactionType[] SupplierTransactionTypes {
            get {
                return new SubLedgerTransactionType[] { SubLedgerTransactionType.SupplierPayment,
                                                        SubLedgerTransactionType.SupplierPurchase,
                                                        SubLedgerTransactionType.SupplierCredit,
                                                        SubLedgerTransactionType.SupplierRefund,
                                                        SubLedgerTransactionType.ExpenseAccount,
                                                        SubLedgerTransactionType.ExpenseAccountDraft,
                                                        SubLedgerTransactionType.ExpenseAccountPayment };
            }
        }
        public static SubLedgerTransactionType[] ExpenseAccountTypes {
            get {
                return new SubLedgerTransactionType[] { SubLedgerTransactionType.ExpenseAccount,
                                                        SubLedgerTransactionType.ExpenseAccountDraft,
                                                        SubLedgerTransactionType.ExpenseAccountPayment };
            }
        }
        /// <summary>
        /// The three types accepted by both TransactionTypeCanBePositive and
        /// TransactionTypeCanBeNegative.
        /// </summary>
        public static SubLedgerTransactionType[] InvoiceTransactionTypes {
            get {
                return new SubLedgerTransactionType[] { SubLedgerTransactionType.Invoice,
                                                        SubLedgerTransactionType.ProvisionalInvoice,
                                                        SubLedgerTransactionType.InvoiceAccounting };
            }
        }
        #endregion Transaction and Payment Types



        // Invoice
        public static ClientTransaction CreateInvoiceFromActivities(Context context, Matter matter, IEnumerable<Activity> activities, DateTime date, string invoiceObject,
            List<Tuple<int, decimal>> taxesAdjustment = null, bool IsCancelWIP = false, bool isInvoiceDraft = false) {
            // Builds a client invoice, or a CancelWIP transaction when IsCancelWIP is set, with a
            // temporary number and a GL transaction. The GL transaction credits each activity's
            // account and debits a system account for the total. The activities are attached to
            // the transaction and, unless isInvoiceDraft is set, moved to the Done status.
            ClientTransaction tx = new ClientTransaction(context);
            tx.Number = CoreStrings.TxtInvoiceTempNo;
            tx.TransMode = SubLedgerTransactionMode.Later;
            tx.TransType = IsCancelWIP ? SubLedgerTransactionType.CancelWIP : SubLedgerTransactionType.Invoice;
            tx.TransDate = date;
            tx.Invoice = new InvoiceInfo {
                InvoiceObject = invoiceObject
            };
            tx.MatterRef = matter;
            var clients = BTMatter.GetIntervenorFromMatterBySystemId(tx.MatterRef,
                new int[] { IntervenorRoleSystemIds.Client });
            // The first intervenor with the client role becomes the actor; a matter without one
            // leaves ActorRef null.
            tx.ActorRef = clients.Count > 0 ? clients.First().Actor : null;
            
            // These four totals follow the same IsLegalFees/IsOutlay split as
            // ComputeActivitiesTaxes. feesAmount takes legal fees that are not outlays,
            // feesOutlaysAmount takes the other non-outlays, thirdFeesAmount takes legal-fee
            // outlays and thirdFeesOutlaysAmount takes the remaining outlays.
            Decimal feesOutlaysAmount = 0;
            Decimal feesAmount = 0;
            Decimal thirdFeesOutlaysAmount = 0;
            Decimal thirdFeesAmount = 0;
            GLTransaction invoice = new GLTransaction(context);
            invoice.TransType = IsCancelWIP ? GLTransactionType.AR_CancelWIP : GLTransactionType.AR_Invoice;
            invoice.TransDate = tx.TransDate;
            invoice.Description = CoreStrings.TxtGLDescClientInvoice;
            if (tx.MatterRef != null) {
                Intervenor client = null;
                // Use the supplier for a supplier file, otherwise the client
                if (tx.MatterRef.MatterTypeSystemId == 14) {
                    client = BTIntervenor.GetSupplier(tx.MatterRef);
                } else {
                    client = BTIntervenor.GetClient(tx.MatterRef);
                }
                invoice.Description = invoice.Description + String.Format(CoreStrings.TxtToMatter, tx.MatterRef.Number, client.Actor.DisplayName);
            }
            int? bureauId = tx.MatterRef?.InfoBureauId;
            var glCredit = BTGL.GetSystemAccount(context, 103, bureauId);
            // The system account is applied with zero first and receives the debit for the whole
            // transaction total only at the end, after SetFees.
            invoice.ApplyAmount(glCredit, decimal.Zero, GLBalanceKind.Default);
            var statusDone = BTActivity.GetDefaultStatusClassification(context, ActivityStatusIds.Done);
            foreach (var act in activities) {
                decimal amo = act.InvoicableAmount;
                if (!act.Definition.IsOutlay) {
                    if (act.Definition.IsLegalFees) {
                        feesAmount += amo;
                    } else {
                        feesOutlaysAmount += amo;
                    }
                } else {
                    if (act.Definition.IsLegalFees) {
                        thirdFeesAmount += amo;
                    } else {
                        thirdFeesOutlaysAmount += amo;
                    }
                }
                // Zero amounts still reach the totals, adding nothing, but produce no GL line. An
                // activity whose definition has no GL account is counted in the totals but not
                // credited in the GL transaction.
                if (amo.AmountIsNotZero()) {
                    // Apply the amount to the activity's GL account.
                    var account = BTGL.GetActivityGLAccount(act.Definition, bureauId);
                    if (account != null) {
                        invoice.ApplyAmount(account, amo, GLBalanceKind.Credit);
                    }
                }
                
                // Drafts leave activity states untouched. Otherwise only activities not already
                // Done are changed, and nothing changes when no default Done status exists.
                if (!isInvoiceDraft)
                {
                    if (statusDone != null && act.ActivityState != statusDone)
                    {
                        // Set activity status done if not already
                        act.ActivityStateId = statusDone.Id;
                    }
                }

                // An activity already linked to an invoice keeps that link and its pricing mode,
                // but it is still added to this transaction's InvoicedActivities.
                if (act.Invoice == null) { 
                    act.Invoice = tx;
                    act.PricingModeSystemId = act.Matter.PricingModeSystemId;
                } 
                tx.InvoicedActivities.Add(act);
            }
            IEnumerable<TaxDetails> taxDetails = new List<TaxDetails>();
            // A CancelWIP transaction gets no taxes: no tax lines are posted and SetFees receives
            // an empty list.
            if (!IsCancelWIP) {
                taxDetails = ComputeInvoiceTaxes(activities, date);
                PostTaxesToGL(taxDetails, invoice, taxesAdjustment);
            }

            // SetFees receives the same optional taxesAdjustment list that PostTaxesToGL used for
            // the GL tax lines.
            tx.SetFees(feesOutlaysAmount, thirdFeesOutlaysAmount, feesAmount, thirdFeesAmount, taxDetails, taxesAdjustment);


            // TotalTransAmount is read only after SetFees has been given the fee totals and taxes.
            invoice.ApplyAmount(glCredit, tx.TotalTransAmount, GLBalanceKind.Debit);
            // For CancelWIP the GL transaction is still built but is not attached to tx.
            if (!IsCancelWIP) {
                tx.GLTransactionRef = invoice;
            }
            // A matter of type 20 with at least one activity uses the general-invoice
            // distribution; every other case uses the regular one.
            if (tx.MatterRef.MatterTypeSystemId == 20 && activities != null && activities.Any()) {
                UpdateDistribution_ForGeneralInvoice(tx, activities);
            } else {
                UpdateDistribution_ForInvoice(tx, activities);
            }
            return tx;
        }        
    }
}
