/*
 * Answer types a form item can take, each primary type labeled by a localized description
 * resource; types from Text to Appointment count up from 0 to 16, the form-model types take
 * explicit values 18 to 25, and the remaining members are aliases that reuse earlier values with
 * the same label.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects;

public enum FormItemTypes
{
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
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesSection), typeof(CoreStrings))]
	Section,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesService), typeof(CoreStrings))]
	Service,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesServiceDocument), typeof(CoreStrings))]
	ServiceDocument,
	/// <summary>
	/// Interval (10) carries the AnswerTypesActivity label; the DATE_RANGE alias below reuses both
	/// that value and that label.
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
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesAppointment), typeof(CoreStrings))]
	Appointment,
	// Types the form models name that the list above lacks (values follow Appointment).
	Intervenant = 18,
	/// <summary>
	/// Instrument (19) is a value distinct from the Instruments alias below, which equals Document
	/// (6); the two names differ only by the final s.
	/// </summary>
	Instrument = 19,
	RealEstateRemission = 20,
	Dates = 21,
	DATE_CURRENT_DATE = 22,
	DateFromItemDate = 23,
	Enumeration = 24,
	/// <summary>
	/// A member added after RichText without an explicit value takes 26 and onward, clear of every
	/// value above.
	/// </summary>
	RichText = 25,
	// Other names callers give the same values (with the same label, whichever name ToString gives).
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesBoolean), typeof(CoreStrings))]
	Bool = Boolean,
	/// <summary>
	/// Bool, BOOLEAN and Boolean are all 3, so Enum.Parse on any of these names returns the same
	/// value.
	/// </summary>
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesBoolean), typeof(CoreStrings))]
	BOOLEAN = Boolean,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesDate), typeof(CoreStrings))]
	DATE = Date,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesActivity), typeof(CoreStrings))]
	DATE_RANGE = Interval,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesDecimal), typeof(CoreStrings))]
	DECIMAL = Decimal,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesInteger), typeof(CoreStrings))]
	INTEGER = Integer,
	/// <summary>
	/// Intervenants equals Intervenor (12), while the form-model Intervenant above is 18, a
	/// different value; one letter separates the two names.
	/// </summary>
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesIntervenor), typeof(CoreStrings))]
	Intervenants = Intervenor,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesDocument), typeof(CoreStrings))]
	Instruments = Document,
	/// <summary>
	/// Instruments, Documents and File all equal Document (6); a switch can hold only one case
	/// label among these four names.
	/// </summary>
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesDocument), typeof(CoreStrings))]
	Documents = Document,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesDocument), typeof(CoreStrings))]
	File = Document,
	/// <summary>
	/// MultipleSelectionLov and Category both equal MultiChoice (13); ToString on 13 may return any
	/// of the three names, so compare values rather than strings.
	/// </summary>
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesMultiChoice), typeof(CoreStrings))]
	MultipleSelectionLov = MultiChoice,
	[LocalizableDescriptionAttribute(nameof(CoreCommunicationsStrings.AnswerTypesMultiChoice), typeof(CoreStrings))]
	Category = MultiChoice,
}
