/*
 * Wraps one Username string as the only property of an object.
 */
namespace OBVATO.AuthenticationApi.Client.PingID
{
	public class UserName
	{
        public string Username { get; set; }
    }
}
