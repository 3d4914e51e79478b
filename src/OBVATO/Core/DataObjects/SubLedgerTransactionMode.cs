/*
 * Names the ways a sub-ledger transaction is settled as integer codes 0 to 23, plus alias names
 * that reuse those codes. Codes 0 to 10 carry a CoreStrings resource key through
 * LocalizableDescriptionAttribute, and codes 11 to 23 carry none. An alias adds no value of its
 * own: parsing "Chq" yields 3, the same value as Check, so any comparison by value treats an alias
 * as its target.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	/// <remarks>
	/// IMPORTANT: if you modify this class, change transaction/close window
	/// </remarks>
	public enum SubLedgerTransactionMode
	{
		/// <summary>
		/// Zero is default(SubLedgerTransactionMode), so an unassigned field of this type reads as
		/// Undefined.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypeUndefined", typeof(CoreStrings))]
		Undefined = 0,
		[LocalizableDescriptionAttribute("TransactionModeLater", typeof(CoreStrings))]
		Later = 1,
		[LocalizableDescriptionAttribute("TransactionModeCash", typeof(CoreStrings))]
		Cash = 2,
		[LocalizableDescriptionAttribute("TransactionModeCheck", typeof(CoreStrings))]
		Check = 3,
		[LocalizableDescriptionAttribute("TransactionModeTransfert", typeof(CoreStrings))]
		Transfert = 4,
		/// <summary>
		/// Interact is no longer really used. Direct deposit is used instead.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionModeInteract", typeof(CoreStrings))] //=> Plus réellement utilisé, on utilise Direct deposit...
		Interact = 5,
		[LocalizableDescriptionAttribute("TransactionModeMastercard", typeof(CoreStrings))]
		MasterCard = 6,
		[LocalizableDescriptionAttribute("TransactionModeVisa", typeof(CoreStrings))]
		Visa = 7,
		[LocalizableDescriptionAttribute("TransactionModeCreditOther", typeof(CoreStrings))]
		CreditOther = 8,
		[LocalizableDescriptionAttribute("TransactionModeTransfertTrust", typeof(CoreStrings))]
		TransfertTrust = 9,
		[LocalizableDescriptionAttribute("TransactionModeDirectDeposit", typeof(CoreStrings))]
		DirectDeposit = 10,

		// Modes the ledger screens and the import name that have no member above (values follow DirectDeposit).
		Paypal = 11,
		/// <summary>
		/// Like Paypal above it, this member and each one through DebitCard has no
		/// LocalizableDescriptionAttribute, so none of codes 11 to 23 has a localized label.
		/// </summary>
		Credit_Card_on_line = 12,
		PaylandShort = 13,
		Debit = 14,
		/// <summary>
		/// Credit here is 15. Casting it to SubLedgerTransactionType gives SupplierRefund, not that
		/// enum's Credit (2), so the two enums are not interchangeable.
		/// </summary>
		Credit = 15,
		Refund = 16,
		CashDiscount = 17,
		CreditUsage = 18,
		EBilling = 19,
		APPreAuthPayment = 20,
		APPreAuthPaymentTrust = 21,
		CashSandwichEntry = 22,
		/// <summary>
		/// DebitCard is 23, the highest code, and is separate from Debit (14).
		/// </summary>
		DebitCard = 23,

		// Other names callers give the same values (with the same label, whichever name ToString gives).
		[LocalizableDescriptionAttribute("TransactionTypeUndefined", typeof(CoreStrings))]
		None = Undefined,
		/// <summary>
		/// None and Unknown both parse to 0, the same value as Undefined.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionTypeUndefined", typeof(CoreStrings))]
		Unknown = Undefined,
		/// <summary>
		/// This alias and the five after it, through OwnAccount, all equal Later (1).
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionModeLater", typeof(CoreStrings))]
		AccountTransaction = Later,
		[LocalizableDescriptionAttribute("TransactionModeLater", typeof(CoreStrings))]
		Billing = Later,
		[LocalizableDescriptionAttribute("TransactionModeLater", typeof(CoreStrings))]
		Invoice = Later,
		[LocalizableDescriptionAttribute("TransactionModeLater", typeof(CoreStrings))]
		InvoiceOnly = Later,
		[LocalizableDescriptionAttribute("TransactionModeLater", typeof(CoreStrings))]
		Montly = Later,
		[LocalizableDescriptionAttribute("TransactionModeLater", typeof(CoreStrings))]
		OwnAccount = Later,
		[LocalizableDescriptionAttribute("TransactionModeCash", typeof(CoreStrings))]
		CashTransaction = Cash,
		[LocalizableDescriptionAttribute("TransactionModeCheck", typeof(CoreStrings))]
		Chq = Check,
		[LocalizableDescriptionAttribute("TransactionModeCheck", typeof(CoreStrings))]
		BankChequeCertified = Check,
		[LocalizableDescriptionAttribute("TransactionModeTransfert", typeof(CoreStrings))]
		BankTransfer = Transfert,
		[LocalizableDescriptionAttribute("TransactionModeTransfert", typeof(CoreStrings))]
		EFT = Transfert,
		[LocalizableDescriptionAttribute("TransactionModeInteract", typeof(CoreStrings))]
		Interac = Interact,
		/// <summary>
		/// CreditCard and Card map to CreditOther (8), not to MasterCard (6) or Visa (7).
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionModeCreditOther", typeof(CoreStrings))]
		CreditCard = CreditOther,
		[LocalizableDescriptionAttribute("TransactionModeCreditOther", typeof(CoreStrings))]
		Card = CreditOther,
		/// <summary>
		/// TrustWithdraw here is 9, while SubLedgerTransactionType.TrustWithdraw is 10, so the same
		/// name gives different numbers in the two enums.
		/// </summary>
		[LocalizableDescriptionAttribute("TransactionModeTransfertTrust", typeof(CoreStrings))]
		TrustWithdraw = TransfertTrust,
		[LocalizableDescriptionAttribute("TransactionModeDirectDeposit", typeof(CoreStrings))]
		Direct = DirectDeposit,
		[LocalizableDescriptionAttribute("TransactionModeDirectDeposit", typeof(CoreStrings))]
		Electronic = DirectDeposit,
		/// <summary>
		/// PayPal and Paypal differ only in case and both equal 11. Like its target, PayPal has no
		/// label attribute.
		/// </summary>
		PayPal = Paypal,
	}
}
