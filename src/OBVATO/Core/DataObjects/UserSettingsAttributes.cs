/*
 * Names user setting attributes: the user id and a key with its value.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum UserSettingsAttributes
	{
		UserId,
		Key,
		Value
	}
}
