/*
 * Posts an email-notification activity for a matter, sending the matter id and description as
 * JSON, and returns the raw API response.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    public class ATEvent
    {
        #region URL's

        public const string c_CreateEmailNotificationURL = "api/activity/create-email-notification";


        #endregion

        public static ApiResponse CreateEmailNotification(AlvoBexClient api, int matterId, string description)
        {
            if (api.IsConnected())
            {
                try
                {
                    JsonRequest request = new JsonRequest(c_CreateEmailNotificationURL, JsonConvert.SerializeObject(new ActivityModelForm() { MatterId = matterId, Description = description }));
                    return api.Post(request);
                }
                catch (System.Exception)
                { }
            }
            // Null comes back when not connected and also when the post throws, because the catch
            // is empty.
            return null;
        }
    }
}
