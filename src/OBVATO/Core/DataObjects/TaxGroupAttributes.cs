/*
 * Names tax group attributes: name id, division, system id and type.
 */
namespace OBVATO.Core.DataObjects
{
	public enum TaxGroupAttributes
	{
		NameId,
		DivisionId,
		SystemId,
		TypeId,
	}
}
