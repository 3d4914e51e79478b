/*
 * Names setting attributes: the module, user, profile and setting ids, the name, one field per
 * value type, and a row version.
 */
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	public enum SettingAttributes
	{
		ModuleId,        

		UserId,
		ProfileId,
		SettingId,
		
		Name,
		BooleanValue,
		IntegerValue,
		DoubleValue,
		TimeStampValue,
		TextValue,
		JsonValue,

		RowVersion,
	}
}
