/*
 * Reads the current user's info with a GET to "api/me" and turns the JSON body into a view model.
 * It gives null when not connected.
 */
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    public class ATCurrentUser
    {
        public const string c_CurrentUserInfoURL = "api/me";
        public static CurrentUserInfoViewModel GetCurrentUserInfo(AlvoBexClient api)
        {
            // Stays null unless both the request and the deserialization succeed; the empty catch
            // hides every error.
            CurrentUserInfoViewModel userInfo = null;
            if (api.IsConnected())
            {
                try
                {
                    var req = new Request(c_CurrentUserInfoURL);
                    var result = api.Get(req);
                    userInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<CurrentUserInfoViewModel>(result.Body);
                }
                catch { }
            }

            return userInfo;
        }
    }
}
