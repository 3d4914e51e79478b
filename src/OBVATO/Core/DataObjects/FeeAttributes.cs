namespace OBVATO.Core.DataObjects;

public enum FeeAttributes
{
	/// <summary>
	/// The obsolete single-value members keep their slots, so the members after them keep their
	/// values.
	/// </summary>
	[System.Obsolete("Use EmployeeIds instead.")]
	EmployeeId,
	Code,
	Amount,
	Description,
	Operation,
	ObjectId,
	ObjectClassId,
	LevelId,
	[System.Obsolete("Use MatterTypeIds instead.")]
	MatterTypeId,
	MatterTypeIds,
	EmployeeIds,
	// Left out of the copy when fees are imported; no column stores them.
	EffectiveDate,
	EndLockDate,
	HourlyPersonalFees,
}
