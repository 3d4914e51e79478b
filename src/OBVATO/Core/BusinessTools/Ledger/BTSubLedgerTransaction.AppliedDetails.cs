/*
 * Maintains the applied-detail links between sub-ledger transactions and keeps the linked
 * transactions' derived amounts and general-ledger postings in step with them. Clearing deletes
 * the mutable links that touch a set of transactions, keeps links that involve protected
 * transactions, and then resynchronises the credits (and optionally radiations) found on either
 * end. The two auto-create entry points apply payment-like transactions to unpaid ones in priority
 * order. One works per matter; the other works on a set of transaction ids, clears them first and
 * runs inside one storage transaction. Both end by resynchronising, which recomputes a credit's
 * taxes, fee and outlay or a radiation's balance, rebuilds GL postings and saves.
 */
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using OBVATO.Core.Analytics;
using OBVATO.Classes;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.BusinessTools.Ledger
{
    public static partial class BTSubLedgerTransaction
    {
        /// <summary>
        /// Returns Success without touching storage when transIds is empty. includeRadiation
        /// decides whether radiation transactions are cleared and resynchronised or protected, and
        /// ignoreGL is forwarded to each credit's resync.
        /// </summary>
        public static Status ClearTransactionsAppliedDetails(Context context, IEnumerable<int> transIds, bool includeRadiation = false, bool ignoreGL = false)
        {
            Status status = Status.Success;
            if (transIds.Any())
            {
                SubLedgerTransactionCollection transs = new SubLedgerTransactionCollection(context);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, transIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                // In a nested group the first entry uses And and the rest use Or. This one reads
                // Id in transIds AND (Radiation OR NSF OR MultiPayment), and Radiation is present
                // only when radiation is excluded from clearing.
                Criteria subCriteria = new Criteria();
                if (!includeRadiation)
                    subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.Radiation), Criteria.LogicalOperartors.And);
                subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.NSF), Criteria.LogicalOperartors.Or);
                subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.MultiPayment), Criteria.LogicalOperartors.Or);
                criteria.Add(subCriteria, Criteria.LogicalOperartors.And);

                // ids collects the protected transactions: any applied detail pointing to or from
                // one of them is excluded from deletion below.
                var ids = transs.GetIds(null, criteria, true);

                // A second pass over the same ids picks credits (and radiations when included) to
                // find those whose GL transaction blocks editing.
                criteria = new Criteria();
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, transIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                subCriteria = new Criteria();
                if (includeRadiation)
                    subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.Radiation), Criteria.LogicalOperartors.And);
                subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.Credit), Criteria.LogicalOperartors.Or);
                criteria.Add(subCriteria, Criteria.LogicalOperartors.And);
                transs.Load(criteria);

                foreach (SubLedgerTransaction trans in transs)
                {
                    // A GL transaction is checked only when it was created by an account other
                    // than the two named here. Credits with no GL transaction, or with one created
                    // by those accounts, stay clearable.
                    if (trans.GLTransactionRef != null && trans.GLTransactionRef.CreatedBy != "Système" && trans.GLTransactionRef.CreatedBy != "jcservice")
                    {
                        // A credit that CanEditTransaction refuses joins the protected ids, so its
                        // applied details are kept.
                        if (!CanEditTransaction(trans))
                            ids.Add(trans.Id);
                    }
                }

                AppliedDetailCollection appliedDetails = new AppliedDetailCollection(context);
                Criteria AD_criteria = new Criteria();
                criteria = new Criteria();
                // A detail matches when either end is in transIds. The Or is grouped inside its
                // own criteria so it does not combine with the later And conditions.
                criteria.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, transIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, transIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.Or);
                AD_criteria.Add(criteria, Criteria.LogicalOperartors.And);

                // Without protected ids the NotIn group is skipped. With them, both ends must be
                // outside the set. Example: transIds {5,7} with 7 a MultiPayment gives ids {7}; a
                // detail 5→9 is deleted, but a detail 5→7 is kept.
                if (ids.Any())
                {
                    criteria = new Criteria();
                    criteria.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, ids.ToArray(), Criterion.Operators.NotIn), Criteria.LogicalOperartors.And);
                    criteria.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, ids.ToArray(), Criterion.Operators.NotIn), Criteria.LogicalOperartors.And);
                    AD_criteria.Add(criteria, Criteria.LogicalOperartors.And);
                }

                Criteria subCriteria2 = new Criteria();
                // Details flagged Immutable are never deleted here; a false or a null flag both
                // count as mutable.
                subCriteria2.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.Immutable, false), Criteria.LogicalOperartors.And);
                subCriteria2.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.Immutable, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
                AD_criteria.Add(subCriteria2, Criteria.LogicalOperartors.And);

                appliedDetails.Load(AD_criteria);

                // Both ends of every matched link are captured before deletion. This includes
                // transactions outside transIds on the far end, whose derived amounts also
                // depended on the deleted links.
                var transIds2 = appliedDetails.Select(x => x.AppliedToId).Union(appliedDetails.Select(x => x.SourceId)).ToList();


                status = appliedDetails.Delete();
                // Resync runs only when the delete succeeded and at least one detail was found; a
                // failed delete returns its status with no resync.
                if (status == Status.Success && transIds2.Any())
                {

                    criteria = new Criteria();
                    // Of the linked transactions, only credits (and radiations when included) are
                    // reloaded, matching the types the single-transaction resync acts on.
                    criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, transIds2.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);
                    subCriteria = new Criteria();
                    if (includeRadiation)
                        subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.Radiation), Criteria.LogicalOperartors.And);
                    subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.Credit), Criteria.LogicalOperartors.Or);
                    criteria.Add(subCriteria, Criteria.LogicalOperartors.And);

                    SubLedgerTransactionCollection credits = new SubLedgerTransactionCollection(context);
                    credits.Load(criteria);
                    foreach (SubLedgerTransaction trans in credits)
                    {
                        ResynchWithAppliedDetails(trans, ignoreGL);
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// For each matter in turn, this applies the matter's open transactions against each other
        /// and resynchronises every transaction that was touched. The first failed save returns at
        /// once and skips the remaining matters; otherwise the last status is returned.
        /// </summary>
        public static Status AutoCreateMattersAppliedDetails(Context context, IEnumerable<int> matterIds, bool includeRadiation = false, bool ignoreGL = false)
        {
            Status status = Status.Success;
            foreach (int matterId in matterIds)
            {
                SubLedgerTransactionCollection trans = new SubLedgerTransactionCollection(context);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matterId), Criteria.LogicalOperartors.And);

                Criteria subCriteria = new Criteria();
                // IsCanceled false or null both count as not canceled.
                subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled, false), Criteria.LogicalOperartors.And);
                subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
                criteria.Add(subCriteria, Criteria.LogicalOperartors.And);

                Criteria subCriteria2 = new Criteria();
                subCriteria2.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, ClientTransactionTypes, Criterion.Operators.In), Criteria.LogicalOperartors.And);
                subCriteria2.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SupplierTransactionTypes, Criterion.Operators.In), Criteria.LogicalOperartors.Or);
                criteria.Add(subCriteria2, Criteria.LogicalOperartors.And);

                trans.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, SortOrder.Ascending);
                trans.Load(criteria);

                if (trans.Any())
                {
                    // The load is sorted by TransDate ascending, and OrderBy is a stable sort, so
                    // transactions with equal CompareAutoApplyPriority keep their date order.
                    // ToList fixes that order before the loop starts.
                    foreach (var o in trans.OrderBy(x => x, new DelegateComparer<SubLedgerTransaction>((x, y) => CompareAutoApplyPriority(x, y))).ToList())
                    {
                        // Candidates come from this matter's already loaded transactions rather
                        // than a fresh query, limited to the types o can be applied to. A null
                        // result means there is nothing to apply for o.
                        var notPaid = GetNotPaid(GetAppliableToTransactionType(o.TransType).ToArray(), trans, o.Id);
                        if (notPaid != null)
                        {
                            AutoApplyPayment(o, notPaid);
                            // The list holds o plus the target of each applied detail with a
                            // non-zero amount. It is built before saving, so each of these
                            // transactions is refreshed and resynchronised after the save.
                            List<SubLedgerTransaction> list = new List<SubLedgerTransaction>() { o };
                            list.AddRange(o.AppliedDetails.Where(x => x.Amount.AmountIsNotZero()).Select(x => x.AppliedToRef));
                            status = o.Save();
                            if (status != Status.Success)
                                return status;
                            foreach (var trans2 in list)
                            {
                                trans2.Refresh();
                                ResynchWithAppliedDetails(trans2, ignoreGL);
                            }
                        }
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Re-applies payments for the given transactions from scratch. It clears their removable
        /// applied details, auto-applies each open payment-like transaction against unpaid
        /// transactions of its matter, and resynchronises every transaction whose links changed.
        /// All of this runs in context.Storage.Transaction, whose result becomes the returned
        /// status.
        /// </summary>
        public static Status AutoCreateTransactionsAppliedDetails(Context context, IEnumerable<int> transIds, bool includeRadiation = false)
        {
            Status status = Status.Success;
            if (transIds.Any())
                status = context.Storage.Transaction(() =>
                {
                    List<int> dirtyIds = new List<int>();
                    // Clearing runs first with the same includeRadiation, so applications are
                    // rebuilt only after the removable links are gone. ignoreGL keeps its default
                    // here, so credits resynchronised by the clear get their GL postings rebuilt.
                    status = ClearTransactionsAppliedDetails(context, transIds, includeRadiation);
                    if (status != Status.Success)
                        return status;

                    SubLedgerTransactionCollection trans = new SubLedgerTransactionCollection(context);
                    Criteria criteria = new Criteria();
                    criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, transIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

                    // Only payment-, credit- and refund-type transactions act as sources of
                    // applications; radiation joins them only when includeRadiation is set.
                    var transTypes = new List<SubLedgerTransactionType>
                    {
                        SubLedgerTransactionType.Payment,
                        SubLedgerTransactionType.MultiPayment,
                        SubLedgerTransactionType.Credit,
                        SubLedgerTransactionType.Refund,
                        SubLedgerTransactionType.SupplierPayment,
                        SubLedgerTransactionType.SupplierRefund,
                        SubLedgerTransactionType.SupplierCredit
                    };
                    if (includeRadiation)
                        transTypes.Add(SubLedgerTransactionType.Radiation);
                    criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, transTypes.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

                    // Transactions already flagged paid, and canceled ones, are not loaded.
                    criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsPaid, false), Criteria.LogicalOperartors.And);
                    criteria.Add(GetNotCanceledTransactionCriteria(), Criteria.LogicalOperartors.And);

                    trans.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, SortOrder.Ascending);
                    trans.Load(criteria);

                    foreach (var o in trans.OrderBy(x => x, new DelegateComparer<SubLedgerTransaction>((x, y) => CompareAutoApplyPriority(x, y))).ToList())
                    {
                        // Unlike the per-matter method, candidates are looked up through the
                        // context across o's whole matter, not only among the loaded ids.
                        var notPaid = GetNotPaid(GetAppliableToTransactionType(o.TransType).ToArray(), new int[] { o.MatterId }, o.Id, context);

                        AutoApplyPayment(o, notPaid);
                        // When application changed o, its id and both ends of each of its applied
                        // details are queued for resync. Duplicates do no harm because the list
                        // only feeds an In filter.
                        if (o.IsDirty)
                        {
                            dirtyIds.Add(o.Id);
                            dirtyIds.AddRange(o.AppliedDetails.Select(x => x.SourceId));
                            dirtyIds.AddRange(o.AppliedDetails.Select(x => x.AppliedToId));
                        }
                        // Every loaded transaction is saved, changed or not; the first failure
                        // leaves the callback with that status.
                        status = o.Save();
                        if (status != Status.Success)
                            return status;
                    }
                    // The resync's own status is not checked; the context overload returns Success
                    // on every path.
                    if (status == Status.Success && dirtyIds.Any())
                        ResynchWithAppliedDetails(context, dirtyIds, includeRadiation);
                    return status;
                });
            return status;
        }

        /// <summary>
        /// Loads the given ids, limited to credits plus radiations when includeRadiation is set,
        /// and resynchronises each with GL posting enabled. Other types and an empty list are
        /// ignored, and per-transaction statuses are discarded, so the result is always Success.
        /// </summary>
        public static Status ResynchWithAppliedDetails(Context context, IEnumerable<int> transIds, bool includeRadiation)
        {
            if (transIds.Any())
            {
                SubLedgerTransactionCollection trans = new SubLedgerTransactionCollection(context);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, transIds.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And);

                Criteria subCriteria = new Criteria();
                if (includeRadiation)
                    subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.Radiation), Criteria.LogicalOperartors.And);
                subCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, SubLedgerTransactionType.Credit), Criteria.LogicalOperartors.Or);
                criteria.Add(subCriteria, Criteria.LogicalOperartors.And);
                trans.Load(criteria);

                foreach (SubLedgerTransaction b in trans)
                    ResynchWithAppliedDetails(b);
            }
            return Status.Success;
        }

        /// <summary>
        /// Recomputes a transaction's derived amounts from its applied details and saves it. Only
        /// credits and radiations are handled, and only when they have a GL transaction created by
        /// an account other than the two named; every other case returns Success without saving.
        /// </summary>
        public static Status ResynchWithAppliedDetails(SubLedgerTransaction trans, bool ignoreGL = false)
        {
            if (trans.GLTransactionRef != null && trans.GLTransactionRef.CreatedBy != "Système" && trans.GLTransactionRef.CreatedBy != "jcservice")
            {
                if (trans.TransType == SubLedgerTransactionType.Credit)
                {
                    ClientTransaction credit = trans as DataObjects.ClientTransaction;

                    (decimal tax, decimal taxQC) = AutoCalculateCreditTax(trans);
                    // A credit with no tax list gets an empty one only when some tax is non-zero.
                    // When both are zero and there is no list, the else branch sets total tax to
                    // zero.
                    if (credit.Taxes == null)
                    {
                        if (tax.AmountIsNotZero() || taxQC.AmountIsNotZero())
                        {
                            credit.Taxes = new TaxDetailsList();
                            credit.Taxes.Taxes = new OBVATO.Utilities.ObservableItemCollection<TaxDetails>();
                        }
                    }

                    if (credit.Taxes != null)
                    {
                        // The list is rebuilt from scratch on each resync, so repeated calls do
                        // not accumulate entries.
                        credit.Taxes.Taxes.Clear();
                        var taxGroup = BTTax.GetTaxGroup(TaxGroupTypeId.GSTPSTTaxes, trans.MatterRef, trans.Context);
                        // With no tax group, or a NoTax group, the list stays empty, but the
                        // totals below still use tax and taxQC.
                        if (taxGroup != null && taxGroup.Type.SystemId != TaxGroupTypeId.NoTax)
                        {
                            foreach (var item in taxGroup.Taxes)
                            {
                                if (tax.AmountIsNotZero() && !BTTax.IsGSTOrHST(item.Tax.SystemId))
                                {
                                    TaxDetails td = new TaxDetails();
                                    // Each entry records the credit's amount with both taxes added
                                    // back, plus the negated tax portion. Example:
                                    // TotalTransAmount -115, tax 10 and taxQC 5 give Amount -100
                                    // and ComputedTax -10 or -5.
                                    td.Amount = credit.TotalTransAmount + tax + taxQC;
                                    td.SetTax(item.Tax);
                                    td.ComputedTax = -tax;
                                    credit.Taxes.Taxes.Add(td);
                                }
                                else if (taxQC.AmountIsNotZero() && BTTax.IsGSTOrHST(item.Tax.SystemId))
                                {
                                    TaxDetails td = new TaxDetails();
                                    td.Amount = credit.TotalTransAmount + tax + taxQC;
                                    td.SetTax(item.Tax);
                                    td.ComputedTax = -taxQC;
                                    credit.Taxes.Taxes.Add(td);
                                }
                            }
                        }
                        // Continuing the example: MntTotalTax is -15 and MntBeforeTax is -115 -
                        // (-15) = -100, which equals each entry's Amount.
                        credit.MntTotalTax = -(tax + taxQC);
                        credit.MntBeforeTax = trans.TotalTransAmount - credit.MntTotalTax;
                    }
                    else
                    {
                        credit.MntTotalTax = 0;
                        credit.MntBeforeTax = trans.TotalTransAmount - credit.MntTotalTax;
                    }
                    // Fees come from the applied details, negated, and the outlay is the part of
                    // the pre-tax amount that is not fee. Example: MntBeforeTax -100 with fee
                    // amounts summing to 60 gives MntFee -60 and MntOutlay -40.
                    credit.MntFee = -credit.AppliedDetails.Sum(x => x.FeeAmount);
                    credit.MntOutlay = credit.MntBeforeTax - credit.MntFee;

                    // The distribution is updated after all amounts are set and before the GL
                    // postings are built from the transaction.
                    UpdateDistribution_ForCredit(credit);

                    if (!ignoreGL)
                    {
                        // ignoreGL skips only the GL rebuild; the credit is still saved.
                        var glTransaction = CreateGLTransaction(trans);
                        SyncGLTransaction(trans.GLTransactionRef, glTransaction.Postings);
                    }

                    return trans.Save();
                }
                else if (trans.TransType == SubLedgerTransactionType.Radiation)
                {
                    // For a radiation the GL postings are rebuilt whatever ignoreGL is, and before
                    // the distribution and balance are recomputed.
                    var glTransaction = CreateGLTransaction(trans);
                    SyncGLTransaction(trans.GLTransactionRef, glTransaction.Postings);

                    UpdateDistribution_ForRadiation(trans as ClientTransaction);

                    trans.ComputeBalance();

                    return trans.Save();
                }
            }
            return Status.Success;
        }
    }
}
