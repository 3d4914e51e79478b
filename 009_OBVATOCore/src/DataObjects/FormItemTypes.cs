using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects;

public enum FormItemTypes
{
	/// <summary>
	/// Values are positional, from Text at 0 to Appointment at 17; new types belong at the end.
	/// </summary>
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesText), typeof(CoreStrings))]
	Text,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesInteger), typeof(CoreStrings))]
	Integer,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesDecimal), typeof(CoreStrings))]
	Decimal,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesBoolean), typeof(CoreStrings))]
	Boolean,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesDate), typeof(CoreStrings))]
	Date,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesDateTime), typeof(CoreStrings))]
	DateTime,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesDocument), typeof(CoreStrings))]
	Document,
	/// <summary>
	/// Section, Label and Guide are listed among the answer types like the others.
	/// </summary>
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesSection), typeof(CoreStrings))]
	Section,
	/// <summary>
	/// Service and ServiceDocument sit next to FormItemAttributes.ServiceClassName.
	/// </summary>
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesService), typeof(CoreStrings))]
	Service,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesServiceDocument), typeof(CoreStrings))]
	ServiceDocument,
	/// <summary>
	/// Interval is described by the AnswerTypesActivity resource, not by a resource named after
	/// Interval.
	/// </summary>
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesActivity), typeof(CoreStrings))]
	Interval,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesLabel), typeof(CoreStrings))]
	Label,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesIntervenor), typeof(CoreStrings))]
	Intervenor,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesMultiChoice), typeof(CoreStrings))]
	MultiChoice,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesGuide), typeof(CoreStrings))]
	Guide,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesPlanning), typeof(CoreStrings))]
	Planning,
	/// <summary>
	/// Appointment is the last value at 17, so a new type would take 18.
	/// </summary>
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesAppointment), typeof(CoreStrings))]
	Appointment,
}
