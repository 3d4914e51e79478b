/*
 * Names the purchase activity report columns: the activity, its info bureau, matter, assignee,
 * definition code, invoice and transaction fields, state and supplier. Values run from 0 in
 * declaration order.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum PurchaseActivityReportAttributes
	{
		// Activity
		ActivityId,
		InfoBureauId,
		InfoBureauIdentifiant,
		MatterId,
		MatterNumber,
		AssigneeActorId,
		AssigneeActorName,
		DefinitionId,
		DefinitionCode,
		DefinitionColor,
		ActivityDescription,
		ActivityStartDate,
		ActivityTotal,
		ActivityInvoiced,
		InvoiceNumber,
		TransactionId,
		TransactionNumber,
		TransactionGL,
		IsOutlay,
		IsLegalFees,
		DefinitionCodeType,
		DefinitionTaxGroup,
		ActivityState,
		SupplierActorId,
		SupplierActorName,       
	}
}
