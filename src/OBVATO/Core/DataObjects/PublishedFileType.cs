using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// The first member, Undefinded, uses the empty filter item name, so it shows as the blank
	/// choice in filters.
	/// </summary>
	public enum PublishedFileType
	{
		[LocalizableDescriptionAttribute("EmptyFilterItemName", typeof(CoreStrings))]
		Undefinded,
		[LocalizableDescriptionAttribute("VirtualMinuteBook", typeof(CoreStrings))]
		MinuteBook,
		[LocalizableDescriptionAttribute("Briefcase", typeof(CoreStrings))]
		Briefcase,
		[LocalizableDescriptionAttribute("Benchmark", typeof(CoreStrings))]
		Benchmark,

		// Kinds the file sharing names that have no member above (values follow Benchmark).
		Document = 4,
		GoogleDrive = 5,
	}
}
