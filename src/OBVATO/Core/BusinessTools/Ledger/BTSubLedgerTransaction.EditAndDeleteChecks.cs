/*
 * Static ledger rules that decide whether a sub-ledger transaction may be edited, deleted or
 * voided. It also holds a query that lists payments eligible to be marked NSF and a routine that
 * rebuilds the indexed copy of every transaction. CanEditTransaction, CanDeleteTransaction and
 * CanVoidTransaction first test permissions through the PermissionManager singleton. They then
 * delegate to DoCanDeleteTransaction or DoCanVoidTransaction, and paths that pass their own type
 * tests reach TransactionUpdateAllowed, which starts with TransactionIsImmutable. Each check
 * returns at its first failure, so the order of tests decides which reason string a caller sees.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;

namespace OBVATO.Core.BusinessTools.Ledger
{
    public static partial class BTSubLedgerTransaction
    {
        /// <summary>
        /// Returns non-canceled payments and multi-payments of the given matters made by one of the
        /// listed modes, newest first, after three filtering passes in memory. For example, if a
        /// deposited check, an undeposited check and a Visa payment load, the undeposited check is
        /// dropped. Either remaining one is also dropped if any AppliedDetail points at it.
        /// </summary>
        public static SubLedgerTransactionCollection LoadAvailableChecksForNSFCheck(int[] matterIds, Context context)
        {
            SubLedgerTransactionCollection col = new SubLedgerTransactionCollection(context);
			col.SortDescriptor = new SortDescriptor();
			// The sort is set before Load so that rows come back ordered by TransDate descending.
			col.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransDate, SortOrder.Descending, SortNullOptions.Default);

            Criteria criteria = new Criteria();
            // The three filters are ANDed: type, payment mode and matter id must all match.
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, new SubLedgerTransactionType[] { SubLedgerTransactionType.Payment, SubLedgerTransactionType.MultiPayment }, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransMode, new SubLedgerTransactionMode[] {SubLedgerTransactionMode.Check, SubLedgerTransactionMode.Interact, SubLedgerTransactionMode.MasterCard, SubLedgerTransactionMode.Transfert, SubLedgerTransactionMode.CreditOther, SubLedgerTransactionMode.Visa, SubLedgerTransactionMode.DirectDeposit }, Criterion.Operators.In), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matterIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);

            // Grouped so that "IsCanceled is false or null" forms one sub-clause ANDed with the
            // rest; rows whose flag was never set still qualify.
            Criteria lastCriteria = new Criteria();
            lastCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled, false, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            lastCriteria.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.IsCanceled, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.Or);
            criteria.Add(lastCriteria, Criteria.LogicalOperartors.And);

            col.Load(criteria);

			#region remove MultiPayment with SrcTrans
			// A multi-payment row with a source transaction is swapped in place for that source,
			// so the source keeps the row's position in the sort order; ToList takes a snapshot so
			// that col is not enumerated while it changes.
			foreach (var tr in col.Where(x => x.TransType == SubLedgerTransactionType.MultiPayment && x.SrcTrans != null).ToList())
			{
				var index = col.IndexOf(tr);
				col[index] = tr.SrcTrans;
			}
			#endregion

			#region remove no deposited checks
			// Only checks are tested here: a check with DepositId 0 is removed, while other
			// payment modes stay whatever their DepositId.
			foreach (var tr in col.Where(x => x.TransMode == SubLedgerTransactionMode.Check && x.DepositId == 0).ToList())
            {
                col.Remove(tr);
            }
			#endregion

			#region remove applied checks

			// Returning early skips the AppliedDetail query, which would otherwise run with an
			// empty id list.
			if (col.Count == 0)
                return col;

            AppliedDetailCollection appliedDetails = new AppliedDetailCollection(context);
            // One query loads every applied detail whose AppliedToId is among the remaining ids.
            appliedDetails.Load(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, col.Select(x => x.Id).ToArray(), Criterion.Operators.In));

            foreach (var detail in appliedDetails)
            {
                // Several details can target the same transaction; after the first one removes it,
                // the lookup returns null and the rest are skipped.
                SubLedgerTransaction tr = col.FirstOrDefault(x => x.Id == detail.AppliedToId);
                if (tr != null)
                {
                    col.Remove(tr);
                }
            }
			#endregion

			return col;
        }

		/// <summary>
		/// Rebuilds the indexed copy of every sub-ledger transaction in three ordered steps: drop
		/// the indexes, sync each row in pages, then recreate the indexes. If dropping fails, that
		/// status is returned and nothing else runs; otherwise the status of index creation is
		/// returned. progress may be null.
		/// </summary>
		public static Status FixIndexedSubLedgerTransactions(Context context, IJCProgress progress)
		{
			Status res = Status.Success;
			res = DeleteSubLedgerTransactionIndexes(context);
			if (res == Status.Success)
			{
				uint limit = 999;
				if (progress != null)
				{
					progress.Reset(CoreStrings.StepAppOptimization);
					progress.IncrementValue(null, "Mise à jour des transactions comptables indexés..");
				}
				SubLedgerTransactionCollection col = new SubLedgerTransactionCollection(context);
				// QueryCount with no criteria counts every transaction and becomes the progress
				// maximum, so each synced row advances the bar by one.
				long count = col.QueryCount(null);
				if (progress != null)
				{
					progress.Value = 0;
					progress.Maximum = count;
				}

				// The page count is count / limit plus one; for example, 2500 rows with a limit of
				// 999 gives 2 + 1 = 3 pages at offsets 0, 999 and 1998, and the last page holds
				// 502 rows. When count is an exact multiple of 999, the extra page loads nothing.
				int dog = (int)(count / limit) + 1;
				for (int i = 0; i < dog; i++)
				{		
					SubLedgerTransactionCollection subCol = new SubLedgerTransactionCollection(context);
					// A fixed Id order keeps consecutive offset windows from overlapping or
					// skipping rows between pages.
					subCol.SortDescriptor.Add(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, SortOrder.Ascending, SortNullOptions.Default);
					subCol.Load((uint)i * limit, limit);

					foreach (var subLedgerTr in subCol)
					{
						// Uses the indexed row the creator returns for this Id, or a new
						// IndexedSubLedgerTransaction when it returns null, then hands the
						// transaction to SyncFrom.
						IndexedSubLedgerTransaction ist = Singleton<IndexedSubLedgerTransactionCreator>.Instance.Create(subLedgerTr.Id, context) ?? new IndexedSubLedgerTransaction(context);
						ist.SyncFrom(subLedgerTr);
						if (progress != null)
						{
							progress.Value++;
						}
					}
				}
				res = CreateSubLedgerTransactionIndexes(context);
			}
			return res;
		}

		/// <summary>
		/// Both index helpers open a DAIndexedSubLedgerTransaction on context.Storage and return
		/// its Status unchanged.
		/// </summary>
		static public Status DeleteSubLedgerTransactionIndexes(Context context)
		{
			DAIndexedSubLedgerTransaction da = new DAIndexedSubLedgerTransaction(context.Storage);
			return da.DeleteIndexes();

		}

		static public Status CreateSubLedgerTransactionIndexes(Context context)
		{
			DAIndexedSubLedgerTransaction da = new DAIndexedSubLedgerTransaction(context.Storage);
			return da.CreateIndexes();
		}

		/// <summary>
		/// Tests only the transaction's TransType against TrustTransactionTypes.
		/// </summary>
		static public bool IsTrustTransaction(SubLedgerTransaction transaction)
		{
			return IsTrustTransaction(transaction.TransType);
		}

		static public bool IsTrustTransaction(SubLedgerTransactionType type)
		{
			return TrustTransactionTypes.Contains(type);
		}

		/// <summary>
		/// Returns true with a reason when the transaction can no longer change at all: either it
		/// is canceled, or it is a payment or multi-payment that has at least one AppliedDetail
		/// with Immutable set pointing at it. When neither holds, reason is an empty string and the
		/// result is false.
		/// </summary>
		static public bool TransactionIsImmutable(SubLedgerTransaction transaction, out string reason)
		{
			if (transaction.IsCanceled)
			{
				reason = CoreStrings.ErrLedgerAlreadyCanceled;
				return true;
			}

			// Only payment types are queried; other types pass after the canceled test without a
			// database call.
			if (transaction.TransType == SubLedgerTransactionType.Payment || transaction.TransType == SubLedgerTransactionType.MultiPayment)
			{
				AppliedDetailCollection col = new AppliedDetailCollection(transaction.Context);
				Criteria crit = new Criteria();
				crit.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, transaction.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
				crit.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.Immutable, true, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
				if (col.QueryCount(crit) > 0)
				{
					reason = CoreStrings.ErrPaymentCanceledByNSF;
					return true;
				}
			}

			reason = "";
			return false;
		}

		/// <summary>
		/// Builds a confirmation text of zero to three warning lines followed by the delete
		/// question, which always comes last.
		/// </summary>
		static public string GetDeleteConfirmation(SubLedgerTransaction transaction)
		{
			StringBuilder sb = new StringBuilder();

			DateRange allowedRange = BTGL.GetAllowedTransactionDate(transaction.Context, false);
			DateRange extrarange = BTGL.GetAllowedTransactionDate(transaction.Context, true);

			// The closed-period warning appears only when the date falls outside the range
			// returned with false but inside the range returned with true; a date outside both
			// gets no warning here.
			if (!allowedRange.Include(transaction.TransDate, true, true) && extrarange.Include(transaction.TransDate, true, true))
			{
				sb.AppendLine(CoreStrings.WarningTransClosedPeriod);
			}

			if (transaction.TransType == SubLedgerTransactionType.SupplierPurchase || transaction.TransType == SubLedgerTransactionType.SupplierRefund)
			{
				ActivityCollection col = new ActivityCollection(transaction.Context);
				// The activity warning needs at least one Activity whose SrcTransId is this
				// transaction's Id.
				if (col.QueryCount(new Criterion(EventEntity.Activity, ActivityAttributes.SrcTransId, transaction.Id, Criterion.Operators.Equal)) > 0)
					sb.AppendLine(CoreStrings.TxtVoidTransactionWithActivitiesConfirm);
			}

			// Multi-payments get their own warning line on top of any earlier ones.
			if (transaction.TransType == SubLedgerTransactionType.MultiPayment)
			{
				sb.AppendLine(CoreStrings.WarningDeleteMultiPayment);
			}

			sb.Append(CoreStrings.TxtDeleteTransactionConfirm);
			return sb.ToString();
		}

        /// <summary>
        /// Returns whether a saved transaction may still be changed, with the reason of the first
        /// failed test in reason. An unsaved transaction (Id 0) passes with an empty reason. The
        /// immutable, closed-matter and trust-transfer tests always run;
        /// dontCheckForReverseTransaction skips everything after them, allowPPA skips the
        /// direct-deposit test and allowLockedTaxReport skips the tax-report test.
        /// </summary>
        static public bool TransactionUpdateAllowed(SubLedgerTransaction transaction, out string reason, bool allowPPA = false, bool allowLockedTaxReport = false, bool dontCheckForReverseTransaction = false)
        {
            reason = "";
            if (transaction.Id == 0)
                return true;

            // TransactionIsImmutable fills reason, so a failure here reports its message.
            if (TransactionIsImmutable(transaction, out reason))
                return false;

            // A matter with an End value counts as closed.
            if (transaction.MatterRef != null && transaction.MatterRef.End != null)
            {
                reason = CoreStrings.ErrorClosedMatter;
                return false;
            }

            if (transaction.TransMode == SubLedgerTransactionMode.TransfertTrust)
            {
                reason = CoreStrings.ErrTrustTransfertCantModified;
                return false;
            }

			if (!dontCheckForReverseTransaction)
			{
				if (!allowPPA)
				{
					// A direct-deposit transaction passes only when the user holds this access and
					// the transaction is a SupplierPayment; lacking either one fails.
					if (transaction.TransMode == SubLedgerTransactionMode.DirectDeposit)
					{
						// permission de PPA
						if (!Singleton<PermissionManager>.Instance.HasAccess(-1349, 1, transaction.Context) || transaction.TransType != SubLedgerTransactionType.SupplierPayment)
						{
							reason = CoreStrings.ErrDirectDepositCantModified;
							return false;
						}
					}
				}
				
				// Any positive DepositId blocks changes.
				if (transaction.DepositId > 0)
				{
					reason = CoreStrings.ErrTransactionIsDeposited;
					return false;
				}

				// Uses the range from GetAllowedTransactionDate with true, the same range inside
				// which GetDeleteConfirmation still accepts a date, with a warning.
				if (!BTGL.GetAllowedTransactionDate(transaction.Context, true).Include(transaction.TransDate, true, true))
				{
					reason = CoreStrings.ErrTransactionDateUnauthorized;
					return false;
				}

				// The reconciliation, tax-report and activity tests apply only when a GL
				// transaction is linked; the GL record comes from the cached creator by Id.
				if (transaction.GLTransactionRef != null)
				{
					GLTransaction gl = Singleton<GLTransactionCachedCreator>.Instance.Create(transaction.GLTransactionRef.Id, transaction.Context);
					if (BTGL.TransactionIsConcilied(gl))
					{
						reason = CoreStrings.ErrTransactionIsConcilied;
						return false;
					}

					if (!allowLockedTaxReport)
					{
						if (BTGL.TransactionIsLockedByTaxReport(gl))
						{
							reason = CoreStrings.ErrVoidLockedByTaxTrans;
							return false;
						}
					}					
				
					// For these types, every Activity sourced from this transaction must be
					// editable; why holds the message from the first activity that fails, because
					// Any stops there.
					if (transaction.TransType == SubLedgerTransactionType.SupplierCredit || transaction.TransType == SubLedgerTransactionType.SupplierPurchase || transaction.TransType == SubLedgerTransactionType.ProvisionalInvoice)
					{
						string why = string.Empty;
						ActivityCollection col = new ActivityCollection(transaction.Context);
						Criteria crit = new Criteria();
						crit.Add(new Criterion(EventEntity.Activity, ActivityAttributes.SrcTransId, transaction.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
						col.Load(crit);
						if (col.Any(x => !BTActivity.CanEditActivity(x, out why)))
						{
							reason = why;
							return false;
						}
					}
				}				
			}
			
            return true;
        }

        /// <summary>
        /// Editing needs HasAccess(-1342, 2) and TransactionUpdateAllowed with default flags; the
        /// reason is discarded, so callers only get a bool.
        /// </summary>
        static public bool CanEditTransaction(SubLedgerTransaction transaction)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess(-1342, 2, transaction.Context))
                return false;

            string why = string.Empty;
            if (!TransactionUpdateAllowed(transaction, out why))
                return false;

            if (transaction.TransType == SubLedgerTransactionType.SupplierCredit || 
                transaction.TransType == SubLedgerTransactionType.SupplierPurchase || 
                transaction.TransType == SubLedgerTransactionType.Interest ||
                transaction.TransType == SubLedgerTransactionType.Provision ||
                transaction.TransType == SubLedgerTransactionType.ExpenseAccount)
            {
                // ne peut être edité s'il est en cours de montant appliqué
                AppliedDetailCollection col = new AppliedDetailCollection(transaction.Context);
                // Matches details applied to this transaction; for a SupplierCredit, details whose
                // SourceId is this transaction are also matched.
                Criteria crit = new Criteria();
                crit.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.AppliedToId, transaction.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
                if (transaction.TransType == SubLedgerTransactionType.SupplierCredit)
                {
                    crit.Add(new Criterion(LedgerEntity.AppliedDetail, AppliedDetailAttributes.SourceId, transaction.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
                }
                col.Load(crit);
                // Details with a zero amount do not block editing; a single nonzero amount does.
                if (col.Any(x => x.Amount.AmountIsNotZero()))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Deleting a multi-payment requires every linked transaction to pass
        /// DoCanDeleteTransaction. Deleting an adjustment requires both the adjustment and its
        /// SrcTrans, when present, to pass. Other types are tested alone.
        /// </summary>
        static public bool CanDeleteTransaction(SubLedgerTransaction transaction)
        {
            if (!Singleton<PermissionManager>.Instance.HasAccess(-1342, 4, transaction.Context))
                return false;

            if (transaction.TransType == SubLedgerTransactionType.MultiPayment)
            {
                return GetLinkedTransactions(transaction).All(x => DoCanDeleteTransaction(x));
            }
            else if (transaction.TransType == SubLedgerTransactionType.Adjustment)
            {
                List<SubLedgerTransaction> trs = new List<SubLedgerTransaction> { transaction };
                if (transaction.SrcTrans != null)
                    trs.Add(transaction.SrcTrans);
                return trs.All(x => DoCanDeleteTransaction(x));
            }

            return DoCanDeleteTransaction(transaction);
        }

        /// <summary>
        /// Tests one transaction for deletion. The type rule refuses every type that
        /// TypesCanBeReversedOrVoided accepts, and also payments or multi-payments made by
        /// TransfertTrust or DirectDeposit.
        /// </summary>
        static public bool DoCanDeleteTransaction(SubLedgerTransaction transaction)
        {
			if (!Singleton<PermissionManager>.Instance.HasAccess(-1342, 4, transaction.Context))
				return false;

			if (transaction.TransType == SubLedgerTransactionType.Invoice || transaction.TransType == SubLedgerTransactionType.ProvisionalInvoice ||
                transaction.TransType == SubLedgerTransactionType.Credit || transaction.TransType == SubLedgerTransactionType.Refund ||
                transaction.TransType == SubLedgerTransactionType.Radiation || transaction.TransType == SubLedgerTransactionType.TrustWithdraw ||
                transaction.TransType == SubLedgerTransactionType.SupplierPayment || transaction.TransType == SubLedgerTransactionType.ExpenseAccountPayment ||
                (transaction.TransType == SubLedgerTransactionType.SupplierPurchase && transaction.TotalPayAmount.AmountIsNotZero()) ||
                ((transaction.TransType == SubLedgerTransactionType.Payment || transaction.TransType == SubLedgerTransactionType.MultiPayment) && transaction.TransMode == SubLedgerTransactionMode.TransfertTrust) ||
                ((transaction.TransType == SubLedgerTransactionType.Payment || transaction.TransType == SubLedgerTransactionType.MultiPayment) && transaction.TransMode == SubLedgerTransactionMode.DirectDeposit))
				return false;

			// A paid expense account cannot be deleted; an unpaid one continues to the later
			// tests.
			if (transaction.TransType == SubLedgerTransactionType.ExpenseAccount && transaction.IsPaid)
			{
				return false;
			}

			if (transaction.GLTransactionRef != null && transaction.GLTransactionRef.TransType == GLTransactionType.GL_TaxRebate)
			{
				// un paiement lié a une transaction de ristourne ne peut pas être supprimé.
				return false;
			}

            // An NSF is refused when any of its applied details points to a multi-payment; details
            // with a null AppliedToRef are ignored.
            if (transaction.TransType == SubLedgerTransactionType.NSF)
            {
                // ne peut être effacé au complet si le NSF a appliqué un paiement multiple
                if (transaction.AppliedDetails.Any(x => x.AppliedToRef != null && x.AppliedToRef.TransType == SubLedgerTransactionType.MultiPayment))
                    return false;
            }

            // The last test is TransactionUpdateAllowed with default flags; its reason is
            // discarded.
            string why = string.Empty;
            if (!TransactionUpdateAllowed(transaction, out why))
                return false;

            return true;
        }

		/// <summary>
		/// Voiding needs the general HasAccess(-1343, 1) plus, for the eight types in the switch, a
		/// type-specific access at level 2; other types need only the general one. A failed
		/// permission sets why to NoPermissionToDoAction.
		/// </summary>
		public static bool CanVoidTransaction(SubLedgerTransaction transaction, out string why)
		{
			why = string.Empty;
			if (!Singleton<PermissionManager>.Instance.HasAccess(-1343, 1, transaction.Context))
			{
				why = CoreStrings.NoPermissionToDoAction;
				return false;
			}

			bool hasPermission = true;
			switch (transaction.TransType)
			{
				case SubLedgerTransactionType.Invoice:
					hasPermission = Singleton<PermissionManager>.Instance.HasAccess(-1305, 2, transaction.Context);
					break;
				case SubLedgerTransactionType.Credit:
					hasPermission = Singleton<PermissionManager>.Instance.HasAccess(-1306, 2, transaction.Context);
					break;
				case SubLedgerTransactionType.Radiation:
					hasPermission = Singleton<PermissionManager>.Instance.HasAccess(-1308, 2, transaction.Context);
					break;
				case SubLedgerTransactionType.Refund:
					hasPermission = Singleton<PermissionManager>.Instance.HasAccess(-1310, 2, transaction.Context);
					break;
				case SubLedgerTransactionType.TrustAdvance:
					hasPermission = Singleton<PermissionManager>.Instance.HasAccess(-1328, 2, transaction.Context);
					break;
				case SubLedgerTransactionType.TrustWithdraw:
					hasPermission = Singleton<PermissionManager>.Instance.HasAccess(-1329, 2, transaction.Context);
					break;
				case SubLedgerTransactionType.SupplierPayment:
					hasPermission = Singleton<PermissionManager>.Instance.HasAccess(-1314, 2, transaction.Context);
					break;	
				case SubLedgerTransactionType.ExpenseAccountPayment:
					hasPermission = Singleton<PermissionManager>.Instance.HasAccess(-1372, 2, transaction.Context);
					break;
			}

			if (!hasPermission)
			{
				why = CoreStrings.NoPermissionToDoAction;
				return false;
			}
						
			// For a trust withdrawal, each linked trust transaction must pass
			// DoCanVoidTransaction. All stops at the first failure, leaving that transaction's why
			// in reason. When all pass, reason holds the empty why of the last one, or stays empty
			// if there are none.
			if (transaction is TrustTransaction && transaction.TransType == SubLedgerTransactionType.TrustWithdraw)
			{
				var trs = GetLinkedTrustTransactions(transaction as TrustTransaction);
				string reason = string.Empty;
				bool res = trs.All(x => DoCanVoidTransaction(x, out reason));
				why = reason;
				return res;
			}
			
			return DoCanVoidTransaction(transaction, out why);
		}

		/// <summary>
		/// Refuses types outside TypesCanBeReversedOrVoided with ErrTypeTransactionCannotCanceled;
		/// otherwise it defers to TransactionUpdateAllowed with allowPPA false and the
		/// reverse-transaction checks enabled.
		/// </summary>
		static private bool DoCanVoidTransaction(SubLedgerTransaction transaction, out string why)
		{
			why = string.Empty;

			if (TypesCanBeReversedOrVoided(transaction))
			{
				// The tax-report lock is waived only for Credit and Radiation, and only when the
				// user holds HasAccess(-1349, 1). For example, an Invoice locked by a tax report
				// fails even with that access.
				bool allowLockedTaxReport = (transaction.TransType == SubLedgerTransactionType.Credit || transaction.TransType == SubLedgerTransactionType.Radiation) && Singleton<PermissionManager>.Instance.HasAccess(-1349, 1, transaction.Context);
				if (!TransactionUpdateAllowed(transaction, out why, false, allowLockedTaxReport, false))
					return false;
				return true;
			}
			else
			{
				why = CoreStrings.ErrTypeTransactionCannotCanceled;
				return false;
			}
		}

		/// <summary>
		/// Returns true for invoices, provisional invoices, credits, refunds, radiations, trust
		/// withdrawals, supplier payments and expense-account payments. A supplier purchase returns
		/// true only when TotalPayAmount is not zero; with zero it returns false.
		/// </summary>
		public static bool TypesCanBeReversedOrVoided(SubLedgerTransaction transaction)
		{
			if (transaction.TransType == SubLedgerTransactionType.Invoice || transaction.TransType == SubLedgerTransactionType.ProvisionalInvoice ||
				transaction.TransType == SubLedgerTransactionType.Credit || transaction.TransType == SubLedgerTransactionType.Refund ||
				transaction.TransType == SubLedgerTransactionType.Radiation || transaction.TransType == SubLedgerTransactionType.TrustWithdraw ||
				transaction.TransType == SubLedgerTransactionType.SupplierPayment || (transaction.TransType == SubLedgerTransactionType.SupplierPurchase && transaction.TotalPayAmount.AmountIsNotZero()) ||
				transaction.TransType == SubLedgerTransactionType.ExpenseAccountPayment)
				return true;
			return false;
		}
	}
}
