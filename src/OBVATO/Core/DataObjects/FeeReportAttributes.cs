/*
 * Attribute keys of a fee report row: the object it applies to, its level, amount and scope.
 */
namespace OBVATO.Core.DataObjects;

public enum FeeReportAttributes
{
	ObjectId,
	ObjectName,
	ObjectClassId,
	ObjectClassName,
	InfoBureauId,
	InfoBureauName,
	Rank,
	LevelId,
	LevelValue,
	Code,
	Description,
	Operation,
	Amount,
	Start,
	End,
	EmployeeIds,
	MatterTypeIds,
	ClassificationItemIds,
	ClassificationDefIds,
}
