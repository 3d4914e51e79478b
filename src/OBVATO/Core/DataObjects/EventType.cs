/*
 * Obsolete activity types; the first six carry localized labels and count up from 0, while the
 * later four take explicit values 6 to 9 and carry no label attribute, so a label lookup finds
 * none for them.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Types d'activités dans le code, EventType
	/// </summary>
	[System.Obsolete]
	public enum EventType
	{
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EventTypeReminder), typeof(CoreStrings))]
		Reminder,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EventTypeMeeting), typeof(CoreStrings))]
		Meeting,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EventTypeCourt), typeof(CoreStrings))]
		Court,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EventTypeAgreement), typeof(CoreStrings))]
		Agreement,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EventTypePrescription), typeof(CoreStrings))]
		Prescription,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.EventTypeCollection), typeof(CoreStrings))]
		Collection,
		// Types the template import names (values follow Collection).
		Audit = 6,
		/// <summary>
		/// A member inserted after Collection without an explicit value would take 6 and duplicate
		/// Audit, since the explicit values here do not move.
		/// </summary>
		Chore = 7,
		Message = 8,
		Recurring = 9,
	}
}
