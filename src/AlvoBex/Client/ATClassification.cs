/*
 * Wraps two GET endpoints of the shared classification API. Each method formats an integer id into
 * a URL template, sends the request through the AlvoBexClient, and deserializes the JSON body with
 * Newtonsoft. Both methods follow the same sequence: connection check, request, deserialize, and
 * fall back to the initial value.
 */
using OBVATO.WebApi.Client;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using Response = OBVATO.WebApi.Client.ApiResponse;

namespace AlvoBex.Client
{
    /// <summary>
    /// Reads classification definitions. Both calls return null when disconnected or on any error.
    /// </summary>
    public class ATClassification
    {
        #region URLs

        /// <summary>
        /// The {0} placeholder receives the definition id, so id 12 gives
        /// "api/shared/classificationdefitems/12".
        /// </summary>
        public const string c_ClassificationDefFlatItemsURL = "api/shared/classificationdefitems/{0}";
        public const string c_ClassificationDefsURL = "api/shared/classificationdef/{0}";
        #endregion

        /// <summary>
        /// Ids are formatted into the URL path. Items come back as a flat sequence.
        /// </summary>
        public static IEnumerable<ClassificationItemViewModel> GetClassificationDefFlatItems(AlvoBexClient api, int classDefId)
        {
            // This null is what the caller gets when IsConnected is false or when anything inside
            // the try throws.
            IEnumerable<ClassificationItemViewModel> aResult = null;

            if (api.IsConnected())
            {
                try
                {
                    Request aRequest = new Request(string.Format(c_ClassificationDefFlatItemsURL, classDefId));

                    Response aResponse = api.Get(aRequest);

                    // A body of JSON null also deserializes to null, so that reply looks the same
                    // as a failure to the caller.
                    aResult = JsonConvert.DeserializeObject<IEnumerable<ClassificationItemViewModel>>(aResponse.Body);
                }
                catch
                {
                }
            }

            return aResult;
        }

        public static IEnumerable<ClassificationDefViewModel> GetClassificationDefs(AlvoBexClient api, Int32 objectClassId)
        {
            IEnumerable<ClassificationDefViewModel> aResult = null;

            if (api.IsConnected())
            {
                try
                {
                    // objectClassId picks which definitions are listed; for example, 7 gives
                    // "api/shared/classificationdef/7".
                    Request aRequest = new Request(string.Format(c_ClassificationDefsURL, objectClassId));

                    Response aResponse = api.Get(aRequest);

                    aResult = JsonConvert.DeserializeObject<IEnumerable<ClassificationDefViewModel>>(aResponse.Body);
                }
                catch
                {
                }
            }

            return aResult;
        }
    }
}
