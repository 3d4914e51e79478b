/*
 * States of a setting: undefined, unmodified or modified; Undefined is 0, so it is the default
 * value.
 */
namespace OBVATO.Core.DataObjects
{
	public enum SettingState
	{
		Undefined,
		Unmodified,
		Modified,
	}
}
