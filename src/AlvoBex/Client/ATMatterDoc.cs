/*
 * Posts a state change for matter documents and returns the raw API response, or null when not
 * connected or when the post throws.
 */
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    public class ATMatterDoc
    {
        public const string c_MatterDocToBeUploadedURL = "api/matters-docs-to-be-uploaded";
        public const string c_MatterDocChangeStateURL = "api/matters-docs-to-be-uploaded/change-state";
        public static ApiResponse ChangeMatterDocState(AlvoBexClient api, MatterDocsChangeStateForm form)
        {
            if (api.IsConnected())
            {
                try
                {
                    var req = new JsonRequest(c_MatterDocChangeStateURL, JsonConvert.SerializeObject(form));
                    // The response is returned as is, so its status is left for the caller to
                    // check.
                    return api.Post(req);
                }
                catch { }
            }

            return null;
        }
    }
}
