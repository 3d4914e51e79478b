/*
 * Attribute keys of an expense account report row from activity and transaction fields, valued 0
 * to 14.
 */
namespace OBVATO.Core.DataObjects;

public enum ExpenseAccountReportAttributes
{
	ActivityId,
	ActivityDescription,
	TransactionId,
	TransactionDescription,
	Description,
	TransactionDate,
	Reference,
	Type,
	Code,
	StartTime,
	EndTime,
	Debours,
	TransactionActorId,
	TypeText,
	IsPaid,
}
