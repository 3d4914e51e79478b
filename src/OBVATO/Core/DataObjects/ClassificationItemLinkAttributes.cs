/*
 * Attribute keys attaching a classification item to one object of a given class.
 */
namespace OBVATO.Core.DataObjects;

public enum ClassificationItemLinkAttributes
{
	ClassificationItemId,
	ObjectClassId,
	ObjectId,
}
