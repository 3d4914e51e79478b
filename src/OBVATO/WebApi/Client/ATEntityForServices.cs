/*
 * Drives entity work on the web API: initialize, synchronize, delete, scheduling and owner
 * queries, ownership changes, backup, permissions, transfer start, completion and rollback,
 * environment moves, template creation and publishing, and invites. Every public method posts a
 * JSON form through a caller-supplied WebAPIClient to a fixed route, and many forms get a service
 * key from Core.ApiKeyHelpers here. BackupEntity and StartTransfert add a second step that
 * downloads the file named in the reply. The transfer and environment calls return a
 * status-and-message pair and use GetApiErrorMsg to read error bodies. Most other calls fold
 * failures into Failed, null or an empty string.
 */
using OBVATO.Utilities.Helpers;
using Newtonsoft.Json;
using System;

namespace OBVATO.WebApi.Client
{
    public static class ATEntityForServices
    {
        public const string c_InitializeNewEntityURL = "api/entity-management/initialize";
        public const string c_SynchronizeEntityURL = "api/entity-management/synchronize";
        public const string c_DeleteEntityURL = "api/entity-management/delete";

        public const string c_NextEntityUpdateURL = "api/entity-management/get_next_update";
        public const string c_GetOwnerUsernameURL = "api/entity-management/get_owner_username";
        public const string c_ChangeOwnerURL = "api/entity-management/change_owner";
        public const string c_RemoveOwnerURL = "api/entity-management/remove_owner";
        public const string c_BackupEntityURL = "api/entity-management/backup";
        public const string c_GetPermissionsEntityURL = "api/entity-management/get-permissions";

        public const string c_StartTransfertURL = "api/entity-management/start-transfert";
        public const string c_CompleteTransfertURL = "api/entity-management/complete-transfert";
        public const string c_RollbackTransfertURL = "api/entity-management/rollback-transfert";

        public const string c_ChangetEnvironmentURL = "api/entity-management/change-environment-remote";
        public const string c_CreateEntityFromTemplateURL = "api/entity-management/create-entity-from-template";

        public const string c_GetEntityInviteURL = "api/entity-management/get-entity-invite";
        public const string c_UpdateEntityInviteURL = "api/entity-management/update-entity-invite";
        public const string c_SyncEntityInviteURL = "api/entity-management/sync-entity-invite";

        public const string c_PublishEntityTemplateURL = "api/entity-management/publish-entity-template";

        /// <summary>
        /// The body is parsed as an EntityModel without an OK check. The result is null when
        /// disconnected or when sending or parsing throws.
        /// </summary>
        public static EntityModel InitializeNewEntity(Client.WebAPIClient api, InitializeEntityForm initializeEntityForm)
        {
            EntityModel retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_InitializeNewEntityURL, JsonConvert.SerializeObject(initializeEntityForm));
                    var response = api.Post(request);

                    retVal = JsonConvert.DeserializeObject<EntityModel>(response.Body);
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
        public static Core.DataObjects.Status SynchronizeEntity(Client.WebAPIClient api, SynchEntityForm synchEntityForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_SynchronizeEntityURL, JsonConvert.SerializeObject(synchEntityForm));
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
        /// Takes the shared DeleteForm; the status rules are the same as SynchronizeEntity.
        /// </summary>
        public static Core.DataObjects.Status DeleteEntity(Client.WebAPIClient api, DeleteForm deleteEntityForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_DeleteEntityURL, JsonConvert.SerializeObject(deleteEntityForm));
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
        /// Only the entity key and the service key are sent. The reply is parsed as a DateRange
        /// without checking its OK flag. The result is null when disconnected or when anything
        /// throws.
        /// </summary>
        public static DateRange GetEntityNextScheduledUpdate(Client.WebAPIClient api, string entityKey)
        {
            DateRange retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    var form = new NextEntityUpdateForm()
                    {
                        EntityKey = entityKey,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_NextEntityUpdateURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    retVal = JsonConvert.DeserializeObject<DateRange>(response.Body);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }
    
        /// <summary>
        /// The body is read as a JSON string, so a reply of "\"owner1\"" gives owner1. A
        /// disconnected client or any exception gives an empty string, while a JSON null body gives
        /// null.
        /// </summary>
        public static string GetOwnerUserName(Client.WebAPIClient api, string entityKey)
        {
            string retVal = string.Empty;

            try
            {
                if (api.IsConnected())
                {
                    var form = new GetOwnerUsernameForm()
                    {
                        EntityKey = entityKey,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_GetOwnerUsernameURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    retVal = JsonConvert.DeserializeObject<string>(response.Body);
                }
            }
            catch (Exception)
            {
                retVal = string.Empty;
            }

            return retVal;
        }

        /// <summary>
        /// This takes two round trips: the backup post returns a TmpFileDownloadModel that names a
        /// server file, and DownloadFile then saves it to location. location is used only for the
        /// download and is not part of the form. The status stays Pending on success, when
        /// disconnected, and when the reply parses to null so nothing is downloaded.
        /// </summary>
        public static Core.DataObjects.Status BackupEntity(Client.WebAPIClient api, string entityKey, string location)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var form = new BackupEntityForm()
                    {
                        EntityKey = entityKey,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_BackupEntityURL, JsonConvert.SerializeObject(form));
                    // A failing reply ends in Failed before its body is parsed.
                    var response = api.Post(request);
                    if (!response.OK)
                    {
                        return Core.DataObjects.Status.Failed;
                    }

                    var binaryFile = JsonConvert.DeserializeObject<TmpFileDownloadModel>(response.Body);

                    if (binaryFile != null)
                    {
                        // The download route is built from the reply: Filepath "tmp" and FileName
                        // "e1.zip" give "api/documents/download/tmp/e1.zip".
                        var deleteBinaryFileRequest = new Request("api/documents/download/" + binaryFile.Filepath + "/" + binaryFile.FileName);
                        // If DownloadFile throws, the catch below turns the result into Failed
                        // even though the backup post itself succeeded.
                        api.DownloadFile(deleteBinaryFileRequest, location);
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
        /// currentOwnerName goes into CurrentUserName and newOwnerName into UserName. The redirect
        /// URL and the access flag are passed through unchanged. The status rules are the same as
        /// SynchronizeEntity.
        /// </summary>
        public static Core.DataObjects.Status ChangeOwner(Client.WebAPIClient api, string entityKey, string currentOwnerName, string newOwnerName, string redirectUrl, bool removeCurrentUserAccess)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var form = new ChangeOwnerForm()
                    {
                        CurrentUserName = currentOwnerName,
                        UserName = newOwnerName,
                        RemoveCurrentUserAccess = removeCurrentUserAccess,
                        EntityKey = entityKey,
                        RedirectURL = redirectUrl,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_ChangeOwnerURL, JsonConvert.SerializeObject(form));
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
        /// Works like ChangeOwner without a new owner or redirect: the form carries the current
        /// owner, the access flag, the entity key and the service key.
        /// </summary>
        public static Core.DataObjects.Status RemoveOwner(Client.WebAPIClient api, string entityKey, string currentOwnerName, bool removeCurrentUserAccess)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var form = new RemoveOwnerForm()
                    {
                        CurrentUserName = currentOwnerName,
                        RemoveCurrentUserAccess = removeCurrentUserAccess,
                        EntityKey = entityKey,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_RemoveOwnerURL, JsonConvert.SerializeObject(form));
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
        /// The service key is filled in only when the caller left it null, empty or whitespace, and
        /// it is written into the caller's own form object, so the form keeps the key after the
        /// call. A null form throws inside the try and gives null. The reply body is parsed
        /// regardless of its OK flag.
        /// </summary>
        public static PermissionsModel GetPermissions(Client.WebAPIClient api, GetPermissionsForm form)
        {
            PermissionsModel retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    if(string.IsNullOrWhiteSpace(form.ServiceApiKey))
                    {
                        form.ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey();
                    }

                    var request = new JsonRequest(c_GetPermissionsEntityURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    retVal = JsonConvert.DeserializeObject<PermissionsModel>(response.Body);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// Returns a status and a message. A non-OK reply leaves the status Pending and only fills
        /// the message from the error body, so callers must check the message as well as the
        /// status, since only exceptions set Failed. On an OK reply, the file it names is
        /// downloaded to backupLocation, which the form itself does not carry.
        /// </summary>
        public static Tuple<Core.DataObjects.Status, string> StartTransfert(Client.WebAPIClient api, string entityKey, string backupLocation, string targetAppEnvKey)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;
            string errorMsg = string.Empty;
            try
            {
                if (api.IsConnected())
                {
                    var form = new TransfertEntityForm()
                    {
                        EntityKey = entityKey,
                        TargetAppEnvKey = targetAppEnvKey,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_StartTransfertURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    if (response.OK)
                    {
                        var binaryFile = JsonConvert.DeserializeObject<TmpFileDownloadModel>(response.Body);

                        if (binaryFile != null)
                        {
                            var deleteBinaryFileRequest = new Request("api/documents/download/" + binaryFile.Filepath + "/" + binaryFile.FileName);
                            api.DownloadFile(deleteBinaryFileRequest, backupLocation);
                        }
                    }
                    else
                    {
                        // If the error body parses to null, calling GetErrorMsg throws a
                        // NullReferenceException. That exception is caught below as Failed, and
                        // its own message is returned.
                        errorMsg = JsonConvert.DeserializeObject<ErrorViewModel>(response.Body).GetErrorMsg();
                    }
                }
            }
            catch (ApiException apiEx)
            {
                // ApiException must be caught before Exception because C# requires the more
                // specific type first. Its message comes from the API's error body through
                // GetApiErrorMsg.
                retVal = Core.DataObjects.Status.Failed;
                errorMsg = GetApiErrorMsg(apiEx);
            }
            catch (Exception e)
            {
                retVal = Core.DataObjects.Status.Failed;
                errorMsg = e.Message;
            }

            return new Tuple<Core.DataObjects.Status, string>(retVal, errorMsg);
        }

        /// <summary>
        /// Follows the same status-and-message rules as StartTransfert but has no download step, so
        /// an OK reply returns Pending with an empty message.
        /// </summary>
        public static Tuple<Core.DataObjects.Status, string> CompleteTransfert(Client.WebAPIClient api, string entityKey, string targetAppEnvKey)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;
            string errorMsg = string.Empty;
            try
            {
                if (api.IsConnected())
                {
                    var form = new TransfertEntityForm()
                    {
                        EntityKey = entityKey,
                        TargetAppEnvKey = targetAppEnvKey,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_CompleteTransfertURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    if (!response.OK)
                    {
                        errorMsg = JsonConvert.DeserializeObject<ErrorViewModel>(response.Body).GetErrorMsg();
                    }
                }
            }
            catch (ApiException apiEx)
            {
                retVal = Core.DataObjects.Status.Failed;
                errorMsg = GetApiErrorMsg(apiEx);
            }
            catch (Exception e)
            {
                retVal = Core.DataObjects.Status.Failed;
                errorMsg = e.Message;
            }

            return new Tuple<Core.DataObjects.Status, string>(retVal, errorMsg);
        }

        /// <summary>
        /// The form carries the source app-env key and the integer source host id instead of a
        /// target key. The result pair follows the same rules as CompleteTransfert.
        /// </summary>
        public static Tuple<Core.DataObjects.Status, string> RollbackTransfert(Client.WebAPIClient api, string entityKey, string sourceAppEnvKey, int sourceHostId)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;
            string errorMsg = string.Empty;
            try
            {
                if (api.IsConnected())
                {
                    var form = new RollbackTransfertEntityForm()
                    {
                        EntityKey = entityKey,
                        SourceAppEnvKey = sourceAppEnvKey,
                        SourceHostId = sourceHostId,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_RollbackTransfertURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    if (!response.OK)
                    {
                        errorMsg = JsonConvert.DeserializeObject<ErrorViewModel>(response.Body).GetErrorMsg();
                    }
                }
            }
            catch (ApiException apiEx)
            {
                retVal = Core.DataObjects.Status.Failed;
                errorMsg = GetApiErrorMsg(apiEx);
            }
            catch (Exception e)
            {
                retVal = Core.DataObjects.Status.Failed;
                errorMsg = e.Message;
            }

            return new Tuple<Core.DataObjects.Status, string>(retVal, errorMsg);
        }

        /// <summary>
        /// All entity ids go in one form with one target key, so one status and one message cover
        /// the whole array. A null or empty array is sent as given.
        /// </summary>
        public static Tuple<Core.DataObjects.Status, string> ChangeEnvironment(Client.WebAPIClient api, int[] entityIds, string appEnvKey)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;
            string errorMsg = string.Empty;
            try
            {
                if (api.IsConnected())
                {
                    var form = new ChangeEnvironmentForServiceForm()
                    {
                        EntityIds = entityIds,
                        TargetAppEnvKey = appEnvKey,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_ChangetEnvironmentURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    if (!response.OK)
                    {
                        errorMsg = JsonConvert.DeserializeObject<ErrorViewModel>(response.Body).GetErrorMsg();
                    }
                }
            }
            catch (ApiException apiEx)
            {
                retVal = Core.DataObjects.Status.Failed;
                errorMsg = GetApiErrorMsg(apiEx);
            }
            catch (Exception e)
            {
                retVal = Core.DataObjects.Status.Failed;
                errorMsg = e.Message;
            }

            return new Tuple<Core.DataObjects.Status, string>(retVal, errorMsg);
        }

        /// <summary>
        /// The form is sent as given, with no service key added. The result is null on disconnect,
        /// on an exception, or on a body that parses to null, and the OK flag is not checked.
        /// </summary>
        public static EntityModel CreateEntityFromTemplate(Client.WebAPIClient api, CreateEntityFromTemplateForm form)
        {
            EntityModel retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_CreateEntityFromTemplateURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    retVal = JsonConvert.DeserializeObject<EntityModel>(response.Body);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// Sends the caller's form unchanged and parses any reply as an EntityInviteModel. The
        /// result is null on disconnect or on an exception.
        /// </summary>
        public static EntityInviteModel GetEntityInvite(Client.WebAPIClient api, EntityInviteForm form)
        {
            EntityInviteModel retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_GetEntityInviteURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    retVal = JsonConvert.DeserializeObject<EntityInviteModel>(response.Body);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }


        /// <summary>
        /// Behaves exactly like GetEntityInvite except for the route.
        /// </summary>
        public static EntityInviteModel UpdateEntityInvite(Client.WebAPIClient api, EntityInviteForm form)
        {
            EntityInviteModel retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_UpdateEntityInviteURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    retVal = JsonConvert.DeserializeObject<EntityInviteModel>(response.Body);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// Unlike the Get and Update calls, the reply is read back as an EntityInviteForm, the same
        /// type that was sent.
        /// </summary>
        public static EntityInviteForm SyncEntityInvite(Client.WebAPIClient api, EntityInviteForm form)
        {
            EntityInviteForm retVal = null;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_SyncEntityInviteURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    retVal = JsonConvert.DeserializeObject<EntityInviteForm>(response.Body);
                }
            }
            catch (Exception)
            {
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// There is no try block, so a send failure or a body that isn't a JSON string propagates
        /// to the caller. When disconnected the result is null; otherwise it is the reply body read
        /// as a JSON string, with no OK check.
        /// </summary>
        public static string PublishEntityTemplate(Client.WebAPIClient api, EntityTemplateForm form)
        {
            string retVal = null;

            if (api.IsConnected())
            {
                var request = new JsonRequest(c_PublishEntityTemplateURL, JsonConvert.SerializeObject(form));
                var response = api.Post(request);

                retVal = JsonConvert.DeserializeObject<string>(response.Body);
            }

            return retVal;
        }

        /// <summary>
        /// The message of the API's JSON error body, or the exception's own message when the body
        /// is empty, missing or not an error model.
        /// </summary>
        private static string GetApiErrorMsg(ApiException apiEx)
        {
            try
            {
                // A null Response also throws here and falls back to apiEx.Message.
                return JsonConvert.DeserializeObject<ErrorViewModel>(apiEx.Response.Body).GetErrorMsg();
            }
            catch (Exception)
            {
                return apiEx.Message;
            }
        }
    }
}
