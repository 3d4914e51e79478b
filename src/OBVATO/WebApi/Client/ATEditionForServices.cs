/*
 * Creates, synchronizes and deletes editions on the web API by posting the caller's form as JSON
 * to a fixed route through a WebAPIClient. Creation returns the parsed model, and the other two
 * reduce the outcome to a status. Nothing is sent unless IsConnected is true.
 */
using Newtonsoft.Json;
using System;

namespace OBVATO.WebApi.Client
{
    public static class ATEditionForServices
    {
        public const string c_InitializeNewEditionURL = "api/edition-management/initialize";
        public const string c_SynchronizeEditionURL = "api/edition-management/synchronize";
        public const string c_DeleteEditionURL = "api/edition-management/delete";

        /// <summary>
        /// The reply is parsed as an EditionModel whatever its OK flag. The result is null if the
        /// client is disconnected, if sending or parsing throws, or if the body deserializes to
        /// null. Initialize and synchronize share the SynchEditionForm type.
        /// </summary>
        public static EditionModel InitializeNewEdition(Client.WebAPIClient api, SynchEditionForm initializeNewEditionForm)
        {
            EditionModel retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_InitializeNewEditionURL, JsonConvert.SerializeObject(initializeNewEditionForm));
                    var response = api.Post(request);

                    retVal = JsonConvert.DeserializeObject<EditionModel>(response.Body);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// Pending covers both a sent post with an OK reply and an unsent one when disconnected.
        /// Failed covers a non-OK reply or an exception.
        /// </summary>
        public static Core.DataObjects.Status SynchronizeEdition(Client.WebAPIClient api, SynchEditionForm synchEditionForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_SynchronizeEditionURL, JsonConvert.SerializeObject(synchEditionForm));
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
        /// Uses the shared DeleteForm; the status rules are the same as SynchronizeEdition.
        /// </summary>
        public static Core.DataObjects.Status Delete(Client.WebAPIClient api, DeleteForm deleteForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_DeleteEditionURL, JsonConvert.SerializeObject(deleteForm));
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
