/*
 * Attribute keys making a form item depend on a parent item's answer.
 */
namespace OBVATO.Core.DataObjects;

public enum FormItemConditionAttributes
{
	FormItemId,
	Answer,
	ParentFormItemId
}
