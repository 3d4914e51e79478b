/*
 * System ids of employee-count brackets, running from 1 for None up to 13; each id is its
 * bracket's position plus one, e.g. From6To10 is the third bracket, id 3.
 */
namespace OBVATO.Core.DataObjects;

public static class CorpoNumberEmployeeSystemIds
{
	public const int None = 1;
	public const int From1To5 = 2;
	public const int From6To10 = 3;
	public const int From11To25 = 4;
	public const int From26To49 = 5;
	public const int From50To99 = 6;
	public const int From100To249 = 7;
	public const int From250To499 = 8;
	public const int From500To749 = 9;
	public const int From750To999 = 10;
	public const int From1000To2499 = 11;
	public const int From2500To4999 = 12;
	public const int MoreThan5000 = 13;
}
