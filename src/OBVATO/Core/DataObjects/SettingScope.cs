/*
 * Lists the scopes that a setting can belong to, from application to system.
 */
namespace OBVATO.Core.DataObjects
{
	public enum SettingScope
	{
		Application,
		User,
		Module,
		Local,
		Global,
		SystemSetting,
		Context,
		System,
	}
}
