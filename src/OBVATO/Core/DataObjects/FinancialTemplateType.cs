/*
 * Kinds of financial document templates, each labeled by a localized description; the seven
 * primary kinds count up from 0 to 6, and the later aliases reuse their values and labels.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	public enum FinancialTemplateType
	{
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FinancialTemplateTypeInvoice), typeof(CoreStrings))]
		Invoice,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FinancialTemplateTypeStatement), typeof(CoreStrings))]
		Statement,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FinancialTemplateTypeReceipt), typeof(CoreStrings))]
		Receipt,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FinancialTemplateTypeSupplierPurchase), typeof(CoreStrings))]
		SupplierPurchase,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FinancialTemplateTypeAccTransaction), typeof(CoreStrings))]
		AccountingTransaction,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FinancialTemplateTypeCheckPrint), typeof(CoreStrings))]
		CheckPrint,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FinancialTemplateTypeSupplierCredit), typeof(CoreStrings))]
		SupplierCredit,
		// Other names callers give the same values.
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FinancialTemplateTypeStatement), typeof(CoreStrings))]
		AccountStatement = Statement,
		/// <summary>
		/// AccountStatement and AccountStatementReport both equal Statement (1), so at run time
		/// they are the same value, and ToString on 1 may return any of the three names.
		/// </summary>
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FinancialTemplateTypeStatement), typeof(CoreStrings))]
		AccountStatementReport = Statement,
		/// <summary>
		/// Auto_Transaction equals AccountingTransaction (4) and repeats its label, so parsing
		/// either name gives the same value and the same description.
		/// </summary>
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FinancialTemplateTypeAccTransaction), typeof(CoreStrings))]
		Auto_Transaction = AccountingTransaction,
		/// <summary>
		/// BillingPrintModel equals CheckPrint (5); a switch over this enum cannot hold case labels
		/// for both names, since they are one value.
		/// </summary>
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FinancialTemplateTypeCheckPrint), typeof(CoreStrings))]
		BillingPrintModel = CheckPrint,
	}
}
