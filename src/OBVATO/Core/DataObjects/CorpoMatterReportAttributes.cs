/*
 * Attribute keys of a corporate matter report row, numbered from 0 in declaration order, so
 * CorporationInfoId is 28; appending keeps existing values, while inserting shifts every later
 * member.
 */
namespace OBVATO.Core.DataObjects;

public enum CorpoMatterReportAttributes
{
	InfoBureauId,
	Number,
	ClientActorId,
	ERCActorId,
	ERCActorName,
	Description,
	ResponsibleId,
	MatterState,
	ClassificationDefIds,
	ClassificationItemIds,
	Start,
	End,
	IsRestricted,
	PricingMode,
	MatterFormId,
	AssigneeIds,
	JurisMandatId,
	ClientName,
	ResponsibleName,
	InfoBureauIdentifiant,
	SearchWordResults,
	FinancialYearEnd,
	LegalFormValue,
	CurrentLegalSystemValue,
	InitialLegalSystemValue,
	FinancialYearEndDayOfYear,
	ConstitutionDate,
	CorpoActorName,
	CorporationInfoId
}
