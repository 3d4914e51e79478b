/*
 * Posts a batch of external outlays as one JSON array and returns the status the server sends
 * back.
 */
using OBVATO.Core.DataObjects;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AlvoBex.Client
{
    public class ATExternalOutlay
    {
        #region URL's

        public const string c_SynchronizeExternalOutlayURL = "api/externaloutlay/synchronize";

        #endregion

        #region Methods

        /// <summary>
        /// Send external outlays to the server
        /// </summary>
        /// <param name="api"></param>
        /// <param name="transactions"></param>
        /// <returns></returns>
        public static OBVATO.Core.DataObjects.Status SynchronizeExternalOutlays(AlvoBexClient api, IEnumerable<ExternalOutlayViewModel> transactions)
        {
            // The try wraps the connection check too, so both "not connected" and any exception
            // give Status.Error, and Error alone does not say which case happened.
            try
            {
                if (api.IsConnected())
                {
                    JsonRequest request = new JsonRequest(c_SynchronizeExternalOutlayURL, JsonConvert.SerializeObject(transactions));
                    var response = api.Post(request);
                    return JsonConvert.DeserializeObject<OBVATO.Core.DataObjects.Status>(response.Body);

                }
            }
            catch
            {
            }
            return OBVATO.Core.DataObjects.Status.Error;
        }
        #endregion
    }
}
