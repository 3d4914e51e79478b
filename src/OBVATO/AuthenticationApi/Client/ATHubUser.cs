/*
 * Reads the signed-in hub user, a code for reusing the existing session, and the SSO logout URL,
 * each through a GET on the AuthenticatioAPIClient. All three return null when disconnected or
 * when the call or parsing fails.
 */
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace OBVATO.AuthenticationApi.Client
{
	public class ATHubUser
	{
		private const string c_CurrentUserUrl = "api/currentuser";
		private const string c_RequestExistingSessionCodeUrl = "api/currentuser/existing-session-code";
		private const string c_GetSSOLogoutUrlUrl = "api/logout-url";

		public static UserLoginViewModel GetCurrentHubUser(AuthenticatioAPIClient api)
		{
			UserLoginViewModel res = null;
			if (api.IsConnected())
			{
				try
				{
					Request request = new Request(c_CurrentUserUrl);
					res = JsonConvert.DeserializeObject<UserLoginViewModel>(api.Get(request).Body);
				}
				catch
				{
				}
			}

			return res;
		}

		/// <summary>
		/// The body is parsed as a JSON string value. The code goes with
		/// AuthenticatioAPIClient.LoginExistingSessionCode, which posts such a code with grant type
		/// existing_session_code.
		/// </summary>
		public static string RequestExistingSessionCode(AuthenticatioAPIClient api)
		{
			string res = null;
			if (api.IsConnected())
			{
				try
				{
					Request request = new Request(c_RequestExistingSessionCodeUrl);
					res = JsonConvert.DeserializeObject<string>(api.Get(request).Body);
				}
				catch
				{
				}
			}

			return res;
		}

		public static string GetSSOLogoutURL(AuthenticatioAPIClient api)
		{
			string res = null;
			if (api.IsConnected())
			{
				try
				{
					Request request = new Request(c_GetSSOLogoutUrlUrl);
					res = JsonConvert.DeserializeObject<string>(api.Get(request).Body);
				}
				catch
				{
				}
			}

			return res;
		}
	}
}
