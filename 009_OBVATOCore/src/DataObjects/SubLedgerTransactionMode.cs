using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	/// <remarks>
	/// IMPORTANT: if you modify this class, change transaction/close window
	/// </remarks>
	public enum SubLedgerTransactionMode
	{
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
	}
}
