/*
 * System ids of corporate legal forms, 0 to 9, declared in the same order as the legal form name
 * codes.
 */
namespace OBVATO.Core.DataObjects;

public static class CorporateLegalFormSystemIds
{
	public const int BusinessCorporation = 0;
	public const int NonProfit = 1;
	public const int Coop = 2;
	public const int SENC = 3;
	public const int SEC = 4;
	public const int Trust = 5;
	public const int Association = 6;
	public const int Condominium = 7;
	public const int Other = 8;
	public const int LLC = 9;
}
