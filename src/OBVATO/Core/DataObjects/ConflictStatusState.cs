/*
 * Conflict-check states, each labeled by a localized description resource; every value is
 * explicit, so declaration order differs from numeric order.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
	public enum ConflictStatusState
	{
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.ConflictStatusTypePending), typeof(CoreStrings))]
		ConflictPending = 0,
		/// <summary>
		/// Unknown is -1, not 0, so it is not the default value: an uninitialized field of this
		/// type reads as ConflictPending.
		/// </summary>
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.ConflictStatusTypeUnknown), typeof(CoreStrings))]
		ConflictUnknown = -1,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.ConflictStatusTypeAccepted), typeof(CoreStrings))]
		ConflictAccepted = 1,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.ConflictStatusTypeDenied), typeof(CoreStrings))]
		ConflictDenied = 2,
		[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.ConflictStatusTypeDetected), typeof(CoreStrings))]
		ConflictDetected = 3,
	}
}
