/*
 * Ways a fee amount is applied, each with a localized label; values are explicit, 0 to 3, so Fixed
 * is what an unset operation of this type reads as.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	public enum FeeOperation
	{
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FeeOperationFixed), typeof(CoreStrings))]
		Fixed = 0,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FeeOperationMultiplication), typeof(CoreStrings))]
		Multiplication = 1,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FeeOperationAddition), typeof(CoreStrings))]
		Addition = 2,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.FeeOperationPercent), typeof(CoreStrings))]
		Percent = 3
	}
}
