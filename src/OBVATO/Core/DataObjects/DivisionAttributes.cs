/*
 * Attribute key tying a division to its country; its one member is 0.
 */
namespace OBVATO.Core.DataObjects
{
	public enum DivisionAttributes
	{
		CountryId
	}
}
