namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Values are positional, so new members belong at the end.
	/// </summary>
	public enum ClientBOAttributes
	{
		Number,
		ActorId,
		ResponsibleId,
		ClientData,
		RespondantId,
		ImposedResponsible,
		// Another name callers give the same value: the client's contact, its respondent.
		ContactId = RespondantId,
		// Left out of the copy when clients are imported; no column stores it.
		CorrespondingAddressId = 6,
		// The names the migration (OBVATO.ImportExport.Migrator) gives the client's contact (its respondent, the
		// attention-of person), whom its invoices and reports go to.
		BillTo = RespondantId,
		ReportTo = RespondantId,
	}
}
