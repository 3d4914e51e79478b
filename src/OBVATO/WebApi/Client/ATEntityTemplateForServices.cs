/*
 * Synchronizes and deletes entity templates on the web API. Each method POSTs the caller's form as
 * JSON to a fixed route through a WebAPIClient and reduces the outcome to a status.
 */
using Newtonsoft.Json;
using System;

namespace OBVATO.WebApi.Client
{
    public static class ATEntityTemplateForServices
    {
        public const string c_SynchronizeEntityTemplateURL = "api/entity-template/synchronize";
        public const string c_DeleteEntityTemplateURL = "api/entity-template/delete";

        /// <summary>
        /// Pending means either an OK reply or that the client was not connected and nothing was
        /// sent. Failed means a non-OK reply or an exception while sending.
        /// </summary>
        public static Core.DataObjects.Status SynchronizeEntityTemplate(Client.WebAPIClient api, SynchEntityTemplateForm synchEntityForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_SynchronizeEntityTemplateURL, JsonConvert.SerializeObject(synchEntityForm));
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
        /// Takes the shared DeleteForm. The status rules are the same as SynchronizeEntityTemplate:
        /// Pending on success or disconnect, Failed otherwise.
        /// </summary>
        public static Core.DataObjects.Status DeleteEntityTemplate(Client.WebAPIClient api, DeleteForm deleteEntityForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_DeleteEntityTemplateURL, JsonConvert.SerializeObject(deleteEntityForm));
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
