using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// A session is identified by a token. LastTouch tracks activity, and Closed marks an ended
	/// session.
	/// </summary>
	public enum UserSessionAttributes
	{
		UserId,
		UserCode,
		AddressIP,
		Token,
		LoginTime,
		LastTouch,
		AppName,
		DbName,
		Closed,

		// Other names callers give the same values.
		SESSION_LASTTOUCH = LastTouch,
		UserLoginId = UserId,
	}
}
