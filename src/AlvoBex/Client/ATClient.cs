using OBVATO.Utilities.Extensions;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace AlvoBex.Client
{
    /// <summary>
    /// Client's related API access class
    /// </summary>
    public class ATClient
    {
        #region URL's
        
        public const string c_MatterIdURL = "api/client/matter-id/{0}";

        #endregion

        #region Methods

        /// <summary>
        /// Get a client's matter id from his API
        /// </summary>
        /// <param name="api"></param>
        /// <param name="actorId"></param>
        /// <returns></returns>
        public static int GetMatterId(AlvoBexClient api, int actorId)
        {
            // Zero is returned when the client is not connected, when the call fails, or when the
            // body is not an integer. Callers cannot tell these cases apart from a real zero id.
            int r = 0;
            if (api.IsConnected())
            {
                try
                {
                    // The actor id is placed into the URL path through the placeholder.
                    Request request = new Request(string.Format(c_MatterIdURL, actorId));
                    var res = api.Get(request);
                    r = res.Body.ToInteger();
                }
                catch
                {
                }
            }
            return r;
        }

        #endregion
    }
}
