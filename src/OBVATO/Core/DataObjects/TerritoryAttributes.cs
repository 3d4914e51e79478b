/*
 * Names territory attributes: name, abbreviation, default currency and three-letter code.
 */
namespace OBVATO.Core.DataObjects
{
	public enum TerritoryAttributes
	{
		Name,
		Abbreviation,
		DefaultCurrencyId,
		Code3Letter
	}
}
