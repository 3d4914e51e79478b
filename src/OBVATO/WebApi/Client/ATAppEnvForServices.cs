/*
 * Creates, synchronizes and deletes application environments on the web API. Each method POSTs the
 * caller's form, serialized with Newtonsoft.Json, to one of three fixed routes through a
 * WebAPIClient. Every method checks IsConnected first and swallows exceptions.
 */
using Newtonsoft.Json;
using System;

namespace OBVATO.WebApi.Client
{
    public static class ATAppEnvForServices
    {
        public const string c_InitializeNewAppEnvURL = "api/app-env-management/initialize";
        public const string c_SynchronizeAppEnvURL = "api/app-env-management/synchronize";
        public const string c_DeleteAppEnvURL = "api/app-env-management/delete";

        /// <summary>
        /// The reply body is parsed into an AppEnvModel without checking the OK flag, so an error
        /// reply yields whatever that body deserializes to, or null if parsing throws. A
        /// disconnected client also gives null. The same SynchAppEnvForm type serves both
        /// initialize and synchronize.
        /// </summary>
        public static AppEnvModel InitializeNewAppEnv(Client.WebAPIClient api, SynchAppEnvForm initializeNewAppForm)
        {
            AppEnvModel retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_InitializeNewAppEnvURL, JsonConvert.SerializeObject(initializeNewAppForm));
                    var response = api.Post(request);

                    retVal = JsonConvert.DeserializeObject<AppEnvModel>(response.Body);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// Pending after an OK post or when disconnected; Failed for a non-OK reply or any
        /// exception.
        /// </summary>
        public static Core.DataObjects.Status SynchronizeAppEnv(Client.WebAPIClient api, SynchAppEnvForm synchAppEnvForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_SynchronizeAppEnvURL, JsonConvert.SerializeObject(synchAppEnvForm));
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
        /// Uses the shared DeleteForm and the same status rules as SynchronizeAppEnv.
        /// </summary>
        public static Core.DataObjects.Status Delete(Client.WebAPIClient api, DeleteForm deleteForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_DeleteAppEnvURL, JsonConvert.SerializeObject(deleteForm));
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
