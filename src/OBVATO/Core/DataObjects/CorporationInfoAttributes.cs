namespace OBVATO.Core.DataObjects;

/// <summary>
/// Values are positional, so new members belong at the end.
/// </summary>
public enum CorporationInfoAttributes
{
	ActorId,
	FinancialStatementChecked,
	CheckerId,
	CheckerFirmId,
	AddressForServiceId,
	AddressForServiceContactId,
	ImmatriculationDate,
	PlaceOfIssue,
	LegalForm,
	InitialRegime,
	CurrentRegime,
	EndReason,
	FinancialYearEnd,
	BookNumber,
	NumberOfEmployees,
	HasUnanimousShareholderAgreement,
	UnanimousShareholderAgreementSignDate,
	HasBoardPowerWithdrawn,
	ShareTransfertNextNumber,
	CorporationType,
	CorporationStatus,
	Incorporators,
	MinDirectorNumber,
	MaxDirectorNumber,
	FixedDirectorNumber,
	JudicialDistrictId,
	// Other names callers give the same value: a corporation's information is stored under its
	// moral actor's id.
	ID = ActorId,
	Actor = ActorId,
}
