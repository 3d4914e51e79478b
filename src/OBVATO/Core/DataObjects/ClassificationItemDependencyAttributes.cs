/*
 * Attribute keys pairing a classification item with the item it depends on.
 */
namespace OBVATO.Core.DataObjects;

public enum ClassificationItemDependencyAttributes
{
	ClassificationItemId,
	DependsOnItemId
}
