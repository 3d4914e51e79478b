/*
 * Names the user session report columns: the user, the session times, the closed flag, the app and
 * the IP address.
 */
namespace OBVATO.Core.DataObjects
{
	public enum UserSessionReportAttributes
	{
		UserActorId,
		UserActorName,
		SessionUserCode,
		SessionLoginTime,
		SessionLastTouch,
		SessionClosed,
		AppName,
		IpAddress
	}
}
