/*
 * Attribute keys linking a classification definition to an object class, valued 0 and 1.
 */
namespace OBVATO.Core.DataObjects;

public enum ClassificationDefLinkAttributes
{
	ClassificationDefId,
	ObjectClassId,
}
