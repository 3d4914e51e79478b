/*
 * Defines the shared enumerations used to describe reports. They cover the parameter panels a
 * report asks for, the family it is grouped under, and the matter type, relative date range and
 * office scope a user can choose. Only ReportFamily members carry display text, through resource
 * keys into JCDocGeneratorStrings.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.DocGenerator.Resources;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.DocGenerator.BusinessTools
{
	/// <summary>
	/// Each parameter is its own bit so a report can ask for several at once; DateRange |
	/// MatterChoice gives 2 | 4 = 6, and None (0) asks for none.
	/// </summary>
	[Flags]
	//partie commune toutes mes listes de parametres utilisés pour construire les interfaces des .mrt.
	public enum ReportBuilderParams
	{
		None = 0,
		DateEnd = 1 << 0,
		DateRange = 1 << 1,
		MatterChoice = 1 << 2,
		ActorChoice = 1 << 3,
		QuarterRange = 1 << 4,
		DateRangeComparative = 1 << 5,
		InfoBureauChoice = 1 << 6,		
		ExcelTemplate = 1 << 7,
		EmployeeChoice = 1 << 8,
		CustomParams = 1 << 9,
		VariantChoice = 1 << 10,
		FormatChoice = 1 << 11,
	}

	//partie commune toutes mes type rapport.
	public enum ReportFamily
	{
		/// <summary>
		/// Each family member names its resource key in JCDocGeneratorStrings for its display text;
		/// the numbers are explicit, so new families need new values, not reordering.
		/// </summary>
		[LocalizableDescription("FamilyUndefined", typeof(JCDocGeneratorStrings))]
		Undefined = 0,

		[LocalizableDescription("FamilyFinance", typeof(JCDocGeneratorStrings))]
		Finance = 1,

		[LocalizableDescription("FamilyStats", typeof(JCDocGeneratorStrings))]
		Stats = 2,

		[LocalizableDescription("FamilyTrust", typeof(JCDocGeneratorStrings))]
		Trust = 3,

		[LocalizableDescription("FamilyBarreauQc", typeof(JCDocGeneratorStrings))]
		BarreauQc = 4,

		[LocalizableDescription("FamilyMinuteBook", typeof(JCDocGeneratorStrings))]
		MinuteBook = 5,

		[LocalizableDescription("FamilyClient", typeof(JCDocGeneratorStrings))]
		Client = 6,

		[LocalizableDescription("FamilySupplier", typeof(JCDocGeneratorStrings))]
		Supplier = 7,

		[LocalizableDescription("FamilyTEC", typeof(JCDocGeneratorStrings))]
		Tec = 8,

		[LocalizableDescription("FamilyActivity", typeof(JCDocGeneratorStrings))]
		Activity = 9,

		[LocalizableDescription("FamilyList", typeof(JCDocGeneratorStrings))]
		List = 10,

		[LocalizableDescription("FamilyJurisMandat", typeof(JCDocGeneratorStrings))]
		JurisMandat = 11,

		[LocalizableDescription("FamilyCorpo", typeof(JCDocGeneratorStrings))]
		Corpo = 12,

		[LocalizableDescription("FamilyFinancialAnalysis", typeof(JCDocGeneratorStrings))]
		FinancialAnalysis = 13, //FA
	}

	//partie commune de tous mes DataParams --------------------

	public enum ReportParamsMatterType
	{
		/// <summary>
		/// Only All is given a value; Client, Employee and Supplier follow implicitly as 1, 2 and
		/// 3, so inserting a member shifts the later ones.
		/// </summary>
		All = 0,
		Client,
		Employee,
		Supplier,
	}

	public enum RelativeDateRangeType
	{
		/// <summary>
		/// None (0) means no relative range is chosen; the other ranges have explicit values 1 to
		/// 10, so they stay fixed if members are reordered.
		/// </summary>
		None = 0,
		Today = 1,
		Yesterday = 2,
		CurrentWeek = 3,
		LastWeek = 4,
		CurrentMonth = 5,
		LastMonth = 6,
		CurrentFinancialYear = 7,
		LastFinancialYear = 8,
		CurrentYear = 9,
		LastYear = 10
	}
	public enum RelativeInfoBureauChoiceType
	{
		/// <summary>
		/// None (0) means no office scope is chosen; the others go from the user's own office to
		/// all offices.
		/// </summary>
		None = 0,
		MyOffice = 1,
		CollegueOffices = 2,
		AllOffices = 3
	}
}
