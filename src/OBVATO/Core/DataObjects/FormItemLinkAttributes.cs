/*
 * Attribute keys placing a form item on a form, with its requirement flags.
 */
namespace OBVATO.Core.DataObjects;

public enum FormItemLinkAttributes
{
	FormId,
	FormItemId,
	IsRequired,
	IsNoteTransfer
}
