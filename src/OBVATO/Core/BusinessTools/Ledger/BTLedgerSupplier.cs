/*
 * Builds supplier sub-ledger transactions for a matter: purchases, credits, payments and refunds.
 * It also has helpers for a related activity, a check record and a duplicate invoice-number test.
 * Each create method starts from the matter's first Supplier intervenor and returns an almost
 * empty transaction when there is none. Otherwise it fills the actor and matter ids and today's
 * date, and it takes the main account from the usable system account whose SystemId is 101.
 * Purchases and credits also seed their GL transaction with one posting against the supplier's own
 * GL account and copy the supplier's payment reference onto it. Payments and refunds keep that
 * reference on the sub-ledger transaction instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.BusinessTools.Ledger
{
	public static class BTLedgerSupplier
	{
		#region Methods
		/// <summary>
		/// IsPaid mirrors purchaseAndPayment. For example, false gives an unpaid AP invoice with no
		/// main account, and true also tries to fill MainAccountId from the system account.
		/// </summary>
		public static SupplierTransaction CreatePurchaseTransaction(Matter matter, bool purchaseAndPayment = false)
		{
			SupplierTransaction supPurchase = new SupplierTransaction(matter.Context);
			supPurchase.IsPaid = true;
			if (!purchaseAndPayment)
				supPurchase.IsPaid = false;

			// Only the first Supplier intervenor counts. With none, the caller gets a transaction
			// that has only IsPaid set, and GLTransactionRef is not assigned here.
			var intervenor = matter.GetIntervenorFromMatterBySystemId(IntervenorRoleSystemIds.Supplier).FirstOrDefault();
			if (intervenor == null)
			{
				return supPurchase;
			}

			supPurchase.ActorId = intervenor.ActorId;
			supPurchase.MatterId = matter.Id;
			supPurchase.TransDate = DateTime.Today;
			supPurchase.TransType = SubLedgerTransactionType.SupplierPurchase;
			supPurchase.GLTransactionRef = new GLTransaction(matter.Context);
			supPurchase.GLTransactionRef.TransType = GLTransactionType.AP_Invoice;

			if (matter.MatterTypeSystemId == 14)
				BTIntervenor.GetSupplier(matter);
			else
				BTIntervenor.GetClient(matter);

			// The GL description depends on whether a payment is included, and it is written only
			// for new transactions.
			if (supPurchase.IsNew)
			{
				supPurchase.GLTransactionRef.Description = supPurchase.GetGLEntryDescription(purchaseAndPayment);
			}

			if (purchaseAndPayment)
			{
				SystemAccount account = matter.Context.GetSystemAccounts(matter.InfoBureauId).FirstOrDefault(x => x.SystemId == 101);
				if (account != null)
				{
					// The account is used only when it has an id and a loaded account that is
					// active with a defined subcategory. Otherwise MainAccountId stays as
					// constructed.
					if (account.AccountId != null && account.AccountRef != null && !account.AccountRef.IsInactive && (account.AccountRef.SubCategory != GLAccountSubCategory.NotDefined))
					{
						supPurchase.MainAccountId = account.AccountId.Value;
					}
				}
			}

			// A null supplier object leaves the GL transaction with no postings and no reference.
			var supplier = BTActor.GetSupplierBO(intervenor.Actor, false);

			if (supplier != null)
			{
				// GetValueOrDefault turns a null id into 0, so null, zero and negative ids all
				// skip the posting.
				if (supplier.GLAccountId.GetValueOrDefault() > 0)
				{
					var supplierAccount = Singleton<GLAccountCreator>.Instance.Create(supplier.GLAccountId.GetValueOrDefault(), matter.Context);
					if (supplierAccount != null)
					{
						// The posting gets only a bureau, an account and its parent. It is linked
						// both ways, through TransactionRef and through the Postings list.
						GLPosting posting = new GLPosting(matter.Context);
						posting.InfoBureauId = matter.InfoBureauId;
						posting.AccountRef = supplierAccount;
						posting.TransactionRef = supPurchase.GLTransactionRef;
						supPurchase.GLTransactionRef.Postings.Add(posting);
					}
				}
				supPurchase.GLTransactionRef.Reference = supplier.PaymentReference;
			}

			return supPurchase;
		}

		/// <summary>
		/// Follows the same steps as CreatePurchaseTransaction for an AP credit. The differences
		/// are that IsPaid is copied straight from withPayment and that the GL description is set
		/// whether or not the transaction is new.
		/// </summary>
		public static SupplierTransaction CreateCreditTransaction(Matter matter, bool withPayment)
		{
			SupplierTransaction supCredit = new SupplierTransaction(matter.Context);

			supCredit.IsPaid = withPayment;

			var intervenor = matter.GetIntervenorFromMatterBySystemId(IntervenorRoleSystemIds.Supplier).FirstOrDefault();

			if (intervenor == null)
			{
				return supCredit;
			}

			supCredit.ActorId = intervenor.ActorId;
			supCredit.MatterId = matter.Id;
			supCredit.TransDate = DateTime.Today;
			supCredit.TransType = SubLedgerTransactionType.SupplierCredit;
			supCredit.GLTransactionRef = new GLTransaction(matter.Context);
			supCredit.GLTransactionRef.TransType = GLTransactionType.AP_Credit;

			if (matter.MatterTypeSystemId == 14)
				BTIntervenor.GetSupplier(matter);
			else
				BTIntervenor.GetClient(matter);

			supCredit.GLTransactionRef.Description = supCredit.GetGLEntryDescription(withPayment);

			if (withPayment)
			{
				SystemAccount account = matter.Context.GetSystemAccounts(matter.InfoBureauId).FirstOrDefault(x => x.SystemId == 101);
				if (account != null && account.AccountId != null && account.AccountRef != null && !account.AccountRef.IsInactive && (account.AccountRef.SubCategory != GLAccountSubCategory.NotDefined))
					supCredit.MainAccountId = account.AccountId.Value;
			}

			var supplier = BTActor.GetSupplierBO(intervenor.Actor, false);

			if (supplier != null)
			{
				if (supplier.GLAccountId.GetValueOrDefault() > 0)
				{
					var supplierAccount = Singleton<GLAccountCreator>.Instance.Create(supplier.GLAccountId.GetValueOrDefault(), matter.Context);
					if (supplierAccount != null)
					{
						GLPosting posting = new GLPosting(matter.Context);
						posting.InfoBureauId = matter.InfoBureauId;
						posting.AccountRef = supplierAccount;
						posting.TransactionRef = supCredit.GLTransactionRef;
						supCredit.GLTransactionRef.Postings.Add(posting);
					}
				}
				supCredit.GLTransactionRef.Reference = supplier.PaymentReference;
			}

			return supCredit;
		}

		/// <summary>
		/// Assigns the activity to the matter's first MatterResponsible intervenor, if any. Unlike
		/// the transaction builders, this method allows a null matter. A null transDate keeps the
		/// start time that CreateActivity gave, while amount is copied even when it is null.
		/// </summary>
		public static Activity CreateActivityFromSupplierPurchase(Matter matter, Context context, DateTime? transDate, decimal? amount)
		{
			Activity activity = BTActivity.CreateActivity(matter, context);
			if (matter != null)
			{
				var intervenor = matter.GetIntervenorFromMatterBySystemId(IntervenorRoleSystemIds.MatterResponsible).FirstOrDefault();
				if (intervenor != null)
					activity.Assignees.Add(new ActivityAssignee(context) { ActorId = intervenor.ActorId });
			}
			if (transDate != null)
				activity.StartTime = transDate.Value;
			activity.Amount = amount;

			return activity;
		}

		/// <summary>
		/// Unlike purchases and credits, no supplier posting is added, and
		/// GLTransactionRef.TransType is not set here.
		/// </summary>
		public static SupplierTransaction CreatePaymentTransaction(Matter matter)
		{
			SupplierTransaction supPayment = new SupplierTransaction(matter.Context);

			var intervenor = matter.GetIntervenorFromMatterBySystemId(IntervenorRoleSystemIds.Supplier).FirstOrDefault();
			if (intervenor == null)
			{
				return supPayment;
			}

			supPayment.ActorId = intervenor.ActorId;
			supPayment.MatterId = matter.Id;
			supPayment.TransDate = DateTime.Today;
			supPayment.TransType = SubLedgerTransactionType.SupplierPayment;

			SystemAccount account = matter.Context.GetSystemAccounts(matter.InfoBureauId).FirstOrDefault(x => x.SystemId == 101);
			if (account != null)
			{
				if (account.AccountId != null && account.AccountRef != null && !account.AccountRef.IsInactive && (account.AccountRef.SubCategory != GLAccountSubCategory.NotDefined))
				{
					supPayment.MainAccountId = account.AccountId.Value;
				}
			}

			var supplier = BTActor.GetSupplierBO(intervenor.Actor, false);

			if (supplier != null)
				supPayment.Reference = supplier.PaymentReference;
			// Formats the matter number and then the supplier's display name into the payment
			// description resource.
			supPayment.Description = String.Format(global::OBVATO.Core.CoreStrings.TxtGLDescSupplierPay, matter.Number, intervenor.Actor.DisplayName);


			// The GL transaction is attached only after the sub-ledger fields are filled, and its
			// description is written only for new transactions.
			supPayment.GLTransactionRef = new GLTransaction(matter.Context);
			if (supPayment.IsNew)
			{
				supPayment.GLTransactionRef.Description = supPayment.GetGLEntryDescription();
			}

			return supPayment;
		}

		/// <summary>
		/// Takes the same steps as CreatePaymentTransaction, using the refund type and the refund
		/// description resource.
		/// </summary>
		public static SupplierTransaction CreateRefundTransaction(Matter matter)
		{
			SupplierTransaction supRefund = new SupplierTransaction(matter.Context);

			var intervenor = matter.GetIntervenorFromMatterBySystemId(IntervenorRoleSystemIds.Supplier).FirstOrDefault();
			if (intervenor == null)
			{
				return supRefund;
			}

			supRefund.ActorId = intervenor.ActorId;
			supRefund.MatterId = matter.Id;
			supRefund.TransDate = DateTime.Today;
			supRefund.TransType = SubLedgerTransactionType.SupplierRefund;

			SystemAccount account = matter.Context.GetSystemAccounts(matter.InfoBureauId).FirstOrDefault(x => x.SystemId == 101);
			if (account != null)
			{
				if (account.AccountId != null && account.AccountRef != null && !account.AccountRef.IsInactive && (account.AccountRef.SubCategory != GLAccountSubCategory.NotDefined))
				{
					supRefund.MainAccountId = account.AccountId.Value;
				}
			}

			var supplier = BTActor.GetSupplierBO(intervenor.Actor, false);

			if (supplier != null)
				supRefund.Reference = supplier.PaymentReference;
			supRefund.Description = String.Format(global::OBVATO.Core.CoreStrings.TxtGLDescSupplierRefund, matter.Number, intervenor.Actor.DisplayName);
			supRefund.GLTransactionRef = new GLTransaction(matter.Context);
			if (supRefund.IsNew)
			{
				supRefund.GLTransactionRef.Description = supRefund.GetGLEntryDescription();
			}

			return supRefund;
		}

		/// <summary>
		/// True for any non-zero pay amount, positive or negative.
		/// </summary>
		public static bool IsTransactionAndPayment(SubLedgerTransaction transaction)
		{
			return (transaction.TotalPayAmount.AmountIsNotZero());
		}

		/// <summary>
		/// Builds a check for the absolute pay amount, so -250.00 gives 250.00, and attaches it to
		/// the transaction before returning it.
		/// </summary>
		public static CheckInfo CreateCheckInfo(SubLedgerTransaction transaction, int selectedBank)
		{
			CheckInfo check = new CheckInfo();
			check.Amount = Math.Abs(transaction.TotalPayAmount);
			check.BankId = selectedBank;
			check.Comments = "";
			// A missing transaction date falls back to today. A missing actor leaves EmittedToId
			// at its default.
			check.Date = transaction.TransDate ?? DateTime.Today;
			if (transaction.ActorId != null)
				check.EmittedToId = transaction.ActorId.Value;
			check.Number = "";
			check.Printed = false;
			transaction.Check = check;

			return check;
		}

		/// <summary>
		/// Tells whether another supplier purchase or credit on the same matter already uses this
		/// number, ignoring leading zeros and case. A positive excludeTransId leaves out the
		/// transaction being edited.
		/// </summary>
		public static bool IsUsedInvoiceNumber(string invoiceNumber, int matterId, int excludeTransId, Context context)
		{
			//Handle cases of comparing invoice numbers when one has padding and the other doesn't.
			//eg. 023481 is already in the database, and someone types 23481, we need to catch the overlap.
			string trimmedNumber = invoiceNumber.TrimStart(new char[] { '0' }).Trim();

			// A number made only of zeros or blanks, such as "000", never counts as used.
			if (trimmedNumber.Length == 0)
				return false;

			SubLedgerTransactionCollection activity = new SubLedgerTransactionCollection(context);
			Criteria _criteriaTrans = new Criteria();
			if (excludeTransId > 0)
				_criteriaTrans.Add(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, excludeTransId, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
			_criteriaTrans.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.MatterId, matterId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
			_criteriaTrans.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.TransType, new SubLedgerTransactionType[] { SubLedgerTransactionType.SupplierPurchase, SubLedgerTransactionType.SupplierCredit }, Criterion.Operators.In), Criteria.LogicalOperartors.And);

			//return true if we find an exact match for number or same number when removing the padding
			_criteriaTrans.Add(new Criterion(LedgerEntity.SubLedgerTransaction, SubLedgerTransactionAttributes.Number, trimmedNumber, Criterion.Operators.Like), Criteria.LogicalOperartors.And);
			// The Like filter narrows the query, and the exact comparison below then rechecks
			// every row it returns.
			activity.Load(_criteriaTrans);

			// Each loaded number is trimmed in the same way, so 023481 and 23481 both become 23481
			// and match.
			return activity.Any(x => x.Number.TrimStart(new char[] { '0' }).Trim().Equals(trimmedNumber, StringComparison.InvariantCultureIgnoreCase));
		}
		#endregion
	}
}
