/*
 * Attribute keys of a reusable form item, valued 0 to 5.
 */
namespace OBVATO.Core.DataObjects;

public enum FormItemAttributes
{
	Label,
	ItemType,
	ServiceClassName,
	Code,
	MetaData,
	Name
}
