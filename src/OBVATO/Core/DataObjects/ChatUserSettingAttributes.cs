/*
 * Attribute keys of one user's setting for one chat, valued 0 to 2.
 */
namespace OBVATO.Core.DataObjects
{
	public enum ChatUserSettingAttributes
	{
		ChatId,
		UserId,
		Inactive
	}
}
