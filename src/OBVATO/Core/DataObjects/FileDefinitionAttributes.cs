/*
 * Attribute keys of a stored file definition, with content, format and names.
 */
namespace OBVATO.Core.DataObjects
{
	public enum FileDefinitionAttributes
	{
		Content,
		Name,
		FileType,
		FileFormat,
		Description,
		IsActive,
		NameId,
		DescriptionId
	}
}
