/*
 * Creates, synchronizes and deletes hosts on the web API by posting the caller's form as JSON to a
 * fixed route through a WebAPIClient. InitializeNewHost reads the reply body only after an OK
 * reply, unlike the other initialize calls shown. The synchronize and delete calls reduce the
 * reply to a status.
 */
using Newtonsoft.Json;
using System;

namespace OBVATO.WebApi.Client
{
    public static class ATHostForServices
    {
        public const string c_InitializeNewHostURL = "api/host-management/initialize";
        public const string c_SynchronizeHostURL = "api/host-management/synchronize";
        public const string c_DeleteHostURL = "api/host-management/delete";

        /// <summary>
        /// Null on disconnect, a non-OK reply or an exception; the body is parsed only for an OK
        /// reply.
        /// </summary>
        public static HostModel InitializeNewHost(Client.WebAPIClient api, SynchHostForm initializeNewHostForm)
        {
            HostModel retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_InitializeNewHostURL, JsonConvert.SerializeObject(initializeNewHostForm));
                    var response = api.Post(request);

                    // Because of this check, a non-OK reply leaves retVal null, so callers can
                    // treat null as the one failure signal.
                    if (response.OK)
                    {
                        retVal = JsonConvert.DeserializeObject<HostModel>(response.Body);
                    }
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// Pending after an OK post or when disconnected, since nothing is sent then. Failed for a
        /// non-OK reply or any exception from serializing or posting.
        /// </summary>
        public static Core.DataObjects.Status SynchronizeHost(Client.WebAPIClient api, SynchHostForm synchHostForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_SynchronizeHostURL, JsonConvert.SerializeObject(synchHostForm));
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
        /// Uses the shared DeleteForm and the same status rules as SynchronizeHost.
        /// </summary>
        public static Core.DataObjects.Status Delete(Client.WebAPIClient api, DeleteForm deleteForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_DeleteHostURL, JsonConvert.SerializeObject(deleteForm));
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
    }
}
