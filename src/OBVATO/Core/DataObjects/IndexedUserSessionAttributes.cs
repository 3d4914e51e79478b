/*
 * Names a user session's indexed attributes, from user and login time to app and IP address.
 */
namespace OBVATO.Core.DataObjects
{
  public enum IndexedUserSessionAttributes
  {
    UserId,
    UserCode,
    LoginTime,
    LastTouch,
    AppName,
    IpAddress
  }
}
