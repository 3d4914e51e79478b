namespace OBVATO.Core.DataObjects;

/// <summary>
/// The obsolete members keep their slots, so FeeCode stays at 4.
/// </summary>
public enum FeeImpositionAttributes
{
	MatterId,
	EmployeeId,
	[System.Obsolete]
	FeeLevelId,
	[System.Obsolete]
	FeeId,
	FeeCode,
	// Left out of the copy when fee impositions are imported; no column stores it.
	Total,
}
