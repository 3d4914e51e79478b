/*
 * Fixed text codes of corporate legal forms, listed in the order of the legal form system ids;
 * most codes are the member name in upper case.
 */
namespace OBVATO.Core.DataObjects;

public static class CorporateLegalFormSystemNames
{
	public const string BusinessCorporation = "CORPORATION";
	public const string NonProfit = "OSBL";
	public const string Coop = "COOP";
	public const string SENC = "SENC";
	public const string SEC = "SEC";
	public const string Trust = "TRUST";
	public const string Association = "ASSOCIATION";
	public const string Condominium = "CONDOMINIUM";
	public const string Other = "OTHER";
}
