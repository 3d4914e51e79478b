/*
 * Attribute keys of a form's dependency on an object, with item ids and quantity.
 */
namespace OBVATO.Core.DataObjects;

public enum FormDependencyAttributes
{
	ObjectClassId,
	ObjectId,
	ClassificationItemIds,
	ClassificationItemTextIds,
	Quantity,
	FormGroupId
}
