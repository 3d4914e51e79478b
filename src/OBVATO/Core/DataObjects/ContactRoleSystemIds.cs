/*
 * Fixed integer system ids of contact roles, 0 through 11; as const fields, their values are
 * compiled into each caller's code, so callers must be rebuilt after a change.
 */
namespace OBVATO.Core.DataObjects;

public static class ContactRoleSystemIds
{
	public const int Curateur = 0;
	public const int Fiduciaire = 1;
	public const int Liquidateur = 2;
	public const int Séquestre = 3;
	public const int Syndic = 4;
	public const int Other = 5;
	public const int Father = 6;
	public const int Mother = 7;
	public const int Child = 8;
	public const int Guardian = 9;
	public const int Spouse = 10;
	public const int MailingContact = 11;
}
