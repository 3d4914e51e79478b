/*
 * Manages infrastructure records on the web API. Create, synchronize and delete post a caller's
 * form as JSON, and listing fetches all records with a GET. Every call goes through a
 * WebAPIClient, runs only when IsConnected is true, and turns exceptions into null or Failed.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace OBVATO.WebApi.Client
{
    public static class ATInfraForServices
    {
        public const string c_InitializeNewInfraURL = "api/infra-management/initialize";
        public const string c_SynchronizeInfraURL = "api/infra-management/synchronize";
        public const string c_DeleteInfraURL = "api/infra-management/delete";

        public const string c_ListInfraURL = "api/infra-management/list";

        /// <summary>
        /// The reply is parsed as an InfraModel without an OK check. The result is null when
        /// disconnected, when anything throws, or when the body deserializes to null.
        /// </summary>
        public static InfraModel InitializeNewInfra(Client.WebAPIClient api, SynchInfraForm initializeNewInfraForm)
        {
            InfraModel retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_InitializeNewInfraURL, JsonConvert.SerializeObject(initializeNewInfraForm));
                    var response = api.Post(request);

                    retVal = JsonConvert.DeserializeObject<InfraModel>(response.Body);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// Pending after an OK post or when disconnected; Failed on a non-OK reply or an exception.
        /// </summary>
        public static Core.DataObjects.Status SynchronizeInfra(Client.WebAPIClient api, SynchInfraForm synchInfraForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_SynchronizeInfraURL, JsonConvert.SerializeObject(synchInfraForm));
                    if (!api.Post(request).OK)
                    {
                        retVal = Core.DataObjects.Status.Failed;
                    }
                }
            }
            catch (Exception)
            {
                retVal = Core.DataObjects.Status.Failed;
            }

            return retVal;
        }

        /// <summary>
        /// Takes the shared DeleteForm; the status rules are the same as SynchronizeInfra.
        /// </summary>
        public static Core.DataObjects.Status Delete(Client.WebAPIClient api, DeleteForm deleteForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_DeleteInfraURL, JsonConvert.SerializeObject(deleteForm));
                    if (!api.Post(request).OK)
                    {
                        retVal = Core.DataObjects.Status.Failed;
                    }
                }
            }
            catch (Exception)
            {
                retVal = Core.DataObjects.Status.Failed;
            }

            return retVal;
        }

        /// <summary>
        /// This file's only GET sends a plain Request with no body and no service key, and the
        /// reply is parsed as a JSON array of InfraModel without an OK check. The result is null,
        /// not an empty sequence, when disconnected or on failure, so callers must check for null
        /// before enumerating. A body of "[]" gives an empty sequence.
        /// </summary>
        public static IEnumerable<InfraModel> GetInfras(Client.WebAPIClient api)
        {
            IEnumerable<InfraModel> retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    var request = new Request(c_ListInfraURL);
                    var response = api.Get(request);

                    retVal = JsonConvert.DeserializeObject<IEnumerable<InfraModel>>(response.Body);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }
    }
}
