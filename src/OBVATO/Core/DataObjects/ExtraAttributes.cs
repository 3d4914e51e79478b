/*
 * Two attribute keys, Tag and Child, valued 0 and 1.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ExtraAttributes
	{
		Tag,
		Child
	}
}
