/*
 * Static wrappers call a remote conflict-of-interest service through a WebAPIClient. Each one
 * builds a URL from a key, sends a GET or a JSON POST, and deserializes the response body with
 * Json.NET. Every method first checks that the client is connected. If it is not, or if anything
 * throws, the method returns a fallback: false, 0, null, or -1 for the service count. The count
 * methods post to the same list URL as GetList but force offset to -1 and read the body as a
 * single long. No state is shared, and calls may be made in any order.
 */
using OBVATO.WebApi.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Response = OBVATO.WebApi.Client.ApiResponse;

namespace AlvoBex.Client
{
    public class ATConflict
    {
        #region URLs

        /// <summary>
        /// The {0} placeholder is filled by string.Format with the registration or management key,
        /// inserted as is without URL encoding.
        /// </summary>
        public const string c_ConflictListURL = "api/remoteconflictinterest/list/{0}";
        public const string c_ConflictFiltersURL = "api/remoteconflictinterest/filters/{0}";
        public const string c_ConflictManagementURL = "api/remoteconflictinterest/management/{0}";
        public const string c_ConflictCheckRegistrationKeyURL = "api/remoteconflictinterest/checkregistrationkey/{0}";
        /// <summary>
        /// This path has no placeholder, so everything the call needs travels in the posted form
        /// body.
        /// </summary>
        public const string c_ConflictListServiceURL = "api/conflictinterest/list-remote";
        #endregion

        #region Api calls

        /// <summary>
        /// API Get
        /// </summary>
        public static bool CheckRegistrationKey(WebAPIClient api, string registrationKey)
        {
            // Any exception, from the call or from a body that is not a JSON boolean, is swallowed
            // and the method returns false. A rejected key and an unreachable service therefore
            // look the same to callers.
            try
            {
                if (api.IsConnected())
                {
                    Request aRequest = new Request(string.Format(c_ConflictCheckRegistrationKeyURL, registrationKey));

                    Response aResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<bool>(aResponse.Body);
                }
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static long GetListCount(WebAPIClient api, string registrationKey, ConflictListForm form, bool excludeFilters)
        {
            try
            {
                if (api.IsConnected())
                {
                    // Converting to a JObject lets fields be overwritten by name without touching
                    // the caller's ConflictListForm instance.
                    JObject formO = JObject.FromObject(form);
                    // Offset -1 is what turns a list request into a count request. The names
                    // "offset", "filter" and "filters" must match the JSON names that
                    // ConflictListForm serializes to; the indexer adds a new property when a name
                    // does not exist.
                    formO["offset"] = -1;
                    if (excludeFilters)
                    {
                        // With excludeFilters set, both filter fields are cleared, so the count
                        // covers the list without the caller's filters.
                        formO["filter"] = null;
                        formO["filters"] = null;
                    }

                    JsonRequest aRequest = new JsonRequest(string.Format(c_ConflictListURL, registrationKey), formO.ToString());

                    Response aResponse = api.Post(aRequest);

                    return JsonConvert.DeserializeObject<long>(aResponse.Body);
                }
            }
            catch
            {
            }

            return 0L;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static long GetListCount(WebAPIClient api, string registrationKey, JObject form)
        {
            try
            {
                if (api.IsConnected())
                {
                    // Unlike the overload above, this writes into the caller's JObject, which
                    // keeps offset -1 after the call.
                    form["offset"] = -1;

                    JsonRequest aRequest = new JsonRequest(string.Format(c_ConflictListURL, registrationKey), form.ToString());

                    Response aResponse = api.Post(aRequest);

                    return JsonConvert.DeserializeObject<long>(aResponse.Body);
                }
            }
            catch
            {
            }

            return 0L;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static IList<ConflictReportItemViewModel> GetList(WebAPIClient api, string registrationKey, ConflictListForm form)
        {
            try
            {
                if (api.IsConnected())
                {
                    // The form goes out with its own offset, so the body is read as a list of
                    // items rather than a count.
                    JsonRequest aRequest = new JsonRequest(string.Format(c_ConflictListURL, registrationKey), JsonConvert.SerializeObject(form));

                    Response aResponse = api.Post(aRequest);

                    return JsonConvert.DeserializeObject<IList<ConflictReportItemViewModel>>(aResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static IEnumerable<FilterViewModel> GetFilters(WebAPIClient api, string registrationKey, ConflictListForm form)
        {
            try
            {
                if (api.IsConnected())
                {
                    JsonRequest aRequest = new JsonRequest(string.Format(c_ConflictFiltersURL, registrationKey), JsonConvert.SerializeObject(form));

                    Response aResponse = api.Post(aRequest);

                    // The custom converter is handed to Json.NET to build the FilterViewModel
                    // sequence from the body.
                    return JsonConvert.DeserializeObject<IEnumerable<FilterViewModel>>(aResponse.Body, new FilterViewModelListConverter());
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// API Get
        /// </summary>
        public static ConflictOfInterestManagementViewModel GetRegistrationKeysManagement(WebAPIClient api, string managementKey)
        {
            try
            {
                if (api.IsConnected())
                {
                    Request aRequest = new Request(string.Format(c_ConflictManagementURL, managementKey));

                    Response aResponse = api.Get(aRequest);

                    return JsonConvert.DeserializeObject<ConflictOfInterestManagementViewModel>(aResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static ConflictOfInterestManagementViewModel PostRegistrationKeysManagement(WebAPIClient api, string managementKey, ConflictOfInterestManagementViewModel form)
        {
            try
            {
                if (api.IsConnected())
                {
                    // The whole view model is posted, and the service's returned version is
                    // deserialized from the response, or null on failure.
                    JsonRequest aRequest = new JsonRequest(string.Format(c_ConflictManagementURL, managementKey), JsonConvert.SerializeObject(form));

                    Response aResponse = api.Post(aRequest);

                    return JsonConvert.DeserializeObject<ConflictOfInterestManagementViewModel>(aResponse.Body);
                }
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// API Post
        /// </summary>
        public static long GetListServiceCount(WebAPIClient api, AlvoBexServiceApiForm<ConflictListForm> form)
        {
            try
            {
                if (api.IsConnected())
                {
                    // This sets Offset on the caller's form object itself, so it stays -1
                    // afterwards. Reusing the same form for a list request needs the offset reset.
                    form.FormData.Offset = -1;

                    JsonRequest aRequest = new JsonRequest(c_ConflictListServiceURL, JsonConvert.SerializeObject(form));

                    var aResponse = api.Post(aRequest);

                    return JsonConvert.DeserializeObject<long>(aResponse.Body);
                }
            }
            catch
            {
            }

            // Failure here yields -1, which a real count cannot be. GetListCount instead yields 0
            // on failure, the same value as an empty list.
            return -1L;
        }

        #endregion
    }
}
