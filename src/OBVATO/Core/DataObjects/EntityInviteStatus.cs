/*
 * Invitation states, most labeled by a localized description; None, value 0, carries no label and
 * is what an unset status of this type reads as.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	public enum EntityInviteStatus
	{
		None,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EntityInviteStatusPending), typeof(CoreStrings))]
		Pending,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EntityInviteStatusSent), typeof(CoreStrings))]
		Sent,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EntityInviteStatusCompleted), typeof(CoreStrings))]
		Completed
	}

}
