using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// MatterRelated is 0, FixedEmployee is 1 and CurrentEmployee is 2.
	/// </summary>
	public enum EventTAssigneeTypes
	{
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EventTAssigneeMatterRelated), typeof(CoreStrings))]
		MatterRelated,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EventTAssigneeFixedEmployee), typeof(CoreStrings))]
		FixedEmployee,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EventTAssigneeCurrentEmployee), typeof(CoreStrings))]
		CurrentEmployee,
		// Assignees the template import names: a team or a unit (values follow CurrentEmployee), and
		// a user, the fixed employee under another name.
		Team = 3,
		Unit = 4,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EventTAssigneeFixedEmployee), typeof(CoreStrings))]
		User = FixedEmployee,
	}
}
