namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// The classification id fields hold concatenated foreign keys, not single ids.
	/// </summary>
	public enum TECReportAttributes
	{
		Description,
		DefinitionId,   // FK to JCDbEngine.DefCode.Id
		DefinitionCode, // FK to JCDbEngine.DefCode.Code
		MatterId,       // FK to JCDbEngine.TECActivity.MatterId
		MatterNumber,   // FK to JCDbEngine.Matter.Number
		MatterType,     // FK to JCDbEngine.Matter.MatterTypeId
		TimeTableTemplateId,
		StartTime,
		AssigneeActorIds,   // FK to JCDbEngine.Actor.Id
		ClassificationDefIds,   // concat de FK to JCDbEngine.Classification.DefinitionId
		ClassificationItemIds,  // concat de FK to JCDbEngine.Classification.ItemId
		IsImmutable,
		IsOutlay,
		IsLegalFee,
		IsFacturable,
		InvoiceId,
		State,
		PricingMode,
		CodeColor,
		InfoBureauId,
		InfoBureauIdentifiant,
		TecDate,
		PlanifiedTime,
		RealTime,
		Honoraires,
		Quantity,
		Debours,
		FeeLevel,
		TaxGroupTypeId,
		TotalTEC,
		MatterDescription,
		EmployeeId,
		EmployeeName,
		MatterCount,
		ClientCount,
	}
}
