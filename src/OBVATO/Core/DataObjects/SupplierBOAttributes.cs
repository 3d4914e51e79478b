using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// ActorId, ResponsibleId, SupplierData and RespondantId are mandatory. Number is not.
	/// </summary>
	public enum SupplierBOAttributes
	{
		Number,

		// mandatory
		ActorId,
		ResponsibleId,
		SupplierData,
		RespondantId,
		// Left out of the copy when suppliers are imported; no column stores them.
		AccountsReceivablePolicy,
		AuditTrail,
		DiscussionId,
		Supersedes,
		SuppliersClientsRelationId,
		// The names the migration (OBVATO.ImportExport.Migrator) gives the supplier's contact (its respondent).
		BillTo = RespondantId,
		ReportTo = RespondantId,
	}
}
