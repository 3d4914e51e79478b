/*
 * Names the kinds of sub-ledger transaction as integer codes 0 to 26 and 28, then adds alias names
 * that reuse those codes; no member has 27. Most codes carry a CoreStrings key through
 * LocalizableDescriptionAttribute, and each alias that has an attribute repeats its target's key.
 * The supplier codes 12, 14 and 15 reuse the payment, credit and refund keys of codes 6, 2 and 7.
 * A label alone therefore cannot tell a supplier entry from the matching code without a supplier
 * name.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// The values are stored numerically, so existing numbers must not change. Several members
	/// share a display string. For example, Payment and SupplierPayment both show as the payment
	/// type.
	/// </summary>
	public enum SubLedgerTransactionType
	{
		/// <summary>
		/// Zero is default(SubLedgerTransactionType), so an unassigned type reads as Undefined.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypeUndefined", typeof(CoreStrings))]
		Undefined = 0,
		[LocalizableDescriptionAttribute("TransactionTypeInvoice", typeof(CoreStrings))]
		Invoice = 1,
		[LocalizableDescriptionAttribute("TransactionTypeCredit", typeof(CoreStrings))]
		Credit = 2,
		[LocalizableDescriptionAttribute("TransactionTypeInterest", typeof(CoreStrings))]
		Interest = 3,
		[LocalizableDescriptionAttribute("TransactionTypeNSF", typeof(CoreStrings))]
		NSF = 4, // Non Sufficient Funds
		[LocalizableDescriptionAttribute("TransactionTypeARRadiation", typeof(CoreStrings))]
		Radiation = 5,
		/// <summary>
		/// Payment (6) shares its label with SupplierPayment and with the aliases ClientPayment,
		/// Client and APPayment, so only the numeric value tells them apart.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypePayment", typeof(CoreStrings))]
		Payment = 6,
		[LocalizableDescriptionAttribute("TransactionTypeRefund", typeof(CoreStrings))]
		Refund = 7,
		[LocalizableDescriptionAttribute("TransactionTypeARProvision", typeof(CoreStrings))]
		Provision = 8,
		[LocalizableDescriptionAttribute("TransactionTypeTrustAdvance", typeof(CoreStrings))]
		TrustAdvance = 9,
		[LocalizableDescriptionAttribute("TransactionTypeTrustWithdrawal", typeof(CoreStrings))]
		TrustWithdraw = 10,
		[LocalizableDescriptionAttribute("TransactionTypeSupplierPurchase", typeof(CoreStrings))]
		SupplierPurchase = 11,
		[LocalizableDescriptionAttribute("TransactionTypePayment", typeof(CoreStrings))]
		SupplierPayment = 12,
		/// <summary>
		/// TrustMainWithdraw and FakeInvoice have no description attribute, so they have no
		/// localized display name.
		/// </summary>
		TrustMainWithdraw = 13,
		/// <summary>
		/// SupplierCredit (14) shows the same credit label as Credit (2) and its aliases CreditNote
		/// and TransCreditNoteClient.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypeCredit", typeof(CoreStrings))]
		SupplierCredit = 14,
		[LocalizableDescriptionAttribute("TransactionTypeRefund", typeof(CoreStrings))]
		SupplierRefund = 15,
		[LocalizableDescriptionAttribute("TransactionTypeProvisionalInvoice", typeof(CoreStrings))]
		ProvisionalInvoice = 16,
		/// <summary>
		/// FakeInvoice (17) has no alias. The fake payment key belongs to ExternalPayment (22) and
		/// its alias Other instead.
		/// </summary>
		FakeInvoice = 17,
		[LocalizableDescriptionAttribute("TransactionTypeCancelWIP", typeof(CoreStrings))]
		CancelWIP = 18,
		[LocalizableDescriptionAttribute("TransactionTypeInvoiceAccounting", typeof(CoreStrings))]
		InvoiceAccounting = 19,
		[LocalizableDescriptionAttribute("TransactionTypeCreditAccounting", typeof(CoreStrings))]
		CreditAccounting = 20,
		[LocalizableDescriptionAttribute("TransactionTypeMultiPayment", typeof(CoreStrings))]
		MultiPayment = 21,
		/// <summary>
		/// ExternalPayment uses the fake payment display string.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypeFakePayment", typeof(CoreStrings))]
		ExternalPayment = 22,
		[LocalizableDescriptionAttribute("TransactionTypeAdjustment", typeof(CoreStrings))]
		Adjustment = 23,
		/// <summary>
		/// The three expense account keys lack the TransactionType prefix that the keys above use.
		/// </summary>
		[LocalizableDescriptionAttribute("ExpenseAccount", typeof(CoreStrings))]
		ExpenseAccount=24,
		[LocalizableDescriptionAttribute("ExpenseAccountDraft", typeof(CoreStrings))]
		ExpenseAccountDraft=25,
		/// <summary>
		/// Code 27 has no member: casting 27 gives a value that Enum.IsDefined rejects and that
		/// ToString prints as "27".
		/// </summary>
		[LocalizableDescriptionAttribute("ExpenseAccountPayment", typeof(CoreStrings))]
		ExpenseAccountPayment=26,

		// Types the ledger screens name that have no member above (values follow ExpenseAccountPayment).
		TransAdjClientDeposit = 28,

		// Other names callers give the same values (with the same label, whichever name ToString gives).
		[LocalizableDescriptionAttribute("TransactionTypePayment", typeof(CoreStrings))]
		ClientPayment = Payment,
		[LocalizableDescriptionAttribute("TransactionTypePayment", typeof(CoreStrings))]
		Client = Payment,
		[LocalizableDescriptionAttribute("TransactionTypeMultiPayment", typeof(CoreStrings))]
		GlobalPayment = MultiPayment,
		/// <summary>
		/// APPayment equals SupplierPayment (12), not Payment (6), though all three show the
		/// payment label.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypePayment", typeof(CoreStrings))]
		APPayment = SupplierPayment,
		[LocalizableDescriptionAttribute("TransactionTypeFakePayment", typeof(CoreStrings))]
		Other = ExternalPayment,
		[LocalizableDescriptionAttribute("TransactionTypeCredit", typeof(CoreStrings))]
		CreditNote = Credit,
		[LocalizableDescriptionAttribute("TransactionTypeCredit", typeof(CoreStrings))]
		TransCreditNoteClient = Credit,
		/// <summary>
		/// Debit here is Invoice (1), while SubLedgerTransactionMode.Debit is 14, so the name gives
		/// different numbers in the two enums.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypeInvoice", typeof(CoreStrings))]
		Debit = Invoice,
		[LocalizableDescriptionAttribute("TransactionTypeInvoiceAccounting", typeof(CoreStrings))]
		ClientAccountInvoice = InvoiceAccounting,
		[LocalizableDescriptionAttribute("TransactionTypeInterest", typeof(CoreStrings))]
		Fees = Interest,
		[LocalizableDescriptionAttribute("TransactionTypeNSF", typeof(CoreStrings))]
		Return = NSF,
		/// <summary>
		/// Trust, Deposit, Remuneration and TrustInvoicePayment all equal TrustAdvance (9).
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypeTrustAdvance", typeof(CoreStrings))]
		Trust = TrustAdvance,
		[LocalizableDescriptionAttribute("TransactionTypeTrustAdvance", typeof(CoreStrings))]
		Deposit = TrustAdvance,
		[LocalizableDescriptionAttribute("TransactionTypeTrustAdvance", typeof(CoreStrings))]
		Remuneration = TrustAdvance,
		[LocalizableDescriptionAttribute("TransactionTypeTrustAdvance", typeof(CoreStrings))]
		TrustInvoicePayment = TrustAdvance,
		[LocalizableDescriptionAttribute("TransactionTypeTrustWithdrawal", typeof(CoreStrings))]
		PaymentFromTrust = TrustWithdraw,
		/// <summary>
		/// CreditCardTransaction equals TrustWithdraw (10) and takes the trust withdrawal label.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypeTrustWithdrawal", typeof(CoreStrings))]
		CreditCardTransaction = TrustWithdraw,
		[LocalizableDescriptionAttribute("TransactionTypeTrustWithdrawal", typeof(CoreStrings))]
		TransApplyTrust = TrustWithdraw,
		[LocalizableDescriptionAttribute("TransactionTypeTrustWithdrawal", typeof(CoreStrings))]
		OutstandingFundsInOut = TrustWithdraw,
		/// <summary>
		/// SourceDeduction and TrustAccountingInOut equal TrustMainWithdraw (13) and, like it,
		/// carry no label attribute.
		/// </summary>
		SourceDeduction = TrustMainWithdraw,
		TrustAccountingInOut = TrustMainWithdraw,
		/// <summary>
		/// ImmediateDeposit is Refund (7), while the alias Deposit is TrustAdvance (9), so these
		/// similar names give different codes.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypeRefund", typeof(CoreStrings))]
		ImmediateDeposit = Refund,
		// A refund's applied amounts are stored negative and shown positive (AutoApplyPayment, FixBalance).
		[LocalizableDescriptionAttribute("TransactionTypeRefund", typeof(CoreStrings))]
		TransApplyDeposit = Refund,
		/// <summary>
		/// TransAdjustmentClient is Adjustment (23), while TransAdjClientDeposit is a separate
		/// code, 28.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypeAdjustment", typeof(CoreStrings))]
		TransAdjustmentClient = Adjustment,
	}
}
