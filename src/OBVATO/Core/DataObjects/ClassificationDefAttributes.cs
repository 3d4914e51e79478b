/*
 * Attribute keys of a classification definition, numbered from 0 in declaration order, so
 * IsDefaultRank is 10.
 */
namespace OBVATO.Core.DataObjects;

public enum ClassificationDefAttributes
{
	Name,
	SystemId,
	VersionTime,
	IsEditable,
	IsObligatory,
	IsUnique,
	IsDeprecated,
	IsAlwaysVisible,
	CanBeManaged,
	MetaData,
	IsDefaultRank
}
