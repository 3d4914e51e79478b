using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects;

/// <summary>
/// CommonInfo.StartedOn & CommonInfo.EndedOn replaces this functionnality.
/// TransitionHistory in ShareAccount has a list of reason to be removed.
/// Director is replaced by CorpoActor with TitleId
/// <para />
/// Still used in:
/// - ShareAccount property NoLongerHolder.. to be removed
/// </summary>
[System.Obsolete("Use CorpoActor titles instead.")]
public enum CorpoActorCategories
{
	/// <summary>
	/// The whole enum is obsolete; its members remain for the code that still uses it.
	/// </summary>
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.CorporateAdministrator), typeof(CoreStrings))]
	Administrator,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.CorporateDirector), typeof(CoreStrings))]
	Director,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.CorporateShareholder), typeof(CoreStrings))]
	Shareholder,
}
