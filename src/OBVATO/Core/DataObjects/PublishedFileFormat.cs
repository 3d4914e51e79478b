using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Each member carries a localized display name from the CoreStrings resource. Invoice and
	/// Statement reuse the financial template type strings.
	/// </summary>
	public enum PublishedFileFormat
	{
		[LocalizableDescriptionAttribute("AssembledPDFFormat", typeof(CoreStrings))]
		AssembledPDF,
		[LocalizableDescriptionAttribute("VDRFormat", typeof(CoreStrings))]
		VDR,
		[LocalizableDescriptionAttribute("FinancialTemplateTypeInvoice", typeof(CoreStrings))]
		Invoice,
		[LocalizableDescriptionAttribute("FinancialTemplateTypeStatement", typeof(CoreStrings))]
		Statement,

		// Other name callers give the assembled PDF (with the same label, whichever name ToString gives).
		[LocalizableDescriptionAttribute("AssembledPDFFormat", typeof(CoreStrings))]
		Pdf = AssembledPDF,
	}
}
