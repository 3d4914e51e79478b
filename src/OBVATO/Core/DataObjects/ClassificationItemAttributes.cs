namespace OBVATO.Core.DataObjects;

/// <summary>
/// Values are positional, so new members belong at the end.
/// </summary>
public enum ClassificationItemAttributes
{
	ClassificationDefId,
	Value,
	IsActive,
	ExternalId,
	Code,
	SystemId,
	IsImmutable,
	BasedOnSystemId,
	Color,
	GroupName,
	Rank,
	IsDefaultRank,
	GroupId,
	// Other names callers give the same value: the item's text.
	Description = Value,
	PathValue = Value,
}
