/*
 * Sends account registration, removal, lookup, existence and access-grant requests to the web API
 * as JSON POSTs through a caller-supplied WebAPIClient. Each method checks IsConnected first,
 * serializes a form with Newtonsoft.Json and posts it to a fixed relative route. The lookup,
 * existence and grant calls build their forms here and add a service key from Core.ApiKeyHelpers.
 * Failures come back as Failed, null or false instead of exceptions, except that Get and
 * AccountExists call IsConnected outside their try block.
 */
using Newtonsoft.Json;
using System;

namespace OBVATO.WebApi.Client
{
    public static class ATAccountForServices
    {
        public const string c_RegisterURL = "api/account-register/register";
        public const string c_UnregisterURL = "api/account-register/unregister";

        public const string c_GetAccountInfoURL = "api/account-register/get-account-info";
        public const string c_AccountExistURL = "api/account-register/account-exists";
        public const string c_GrantAccessURL = "api/account-register/grant-acesss";

        /// <summary>
        /// Pending is returned both after an OK post and when the client is disconnected and
        /// nothing is sent. Only a non-OK reply or an exception gives Failed, so the status alone
        /// can't tell "done" from "not sent".
        /// </summary>
        public static Core.DataObjects.Status Register(Client.WebAPIClient api, AccountRegisterForm accountRegisterForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_RegisterURL, JsonConvert.SerializeObject(accountRegisterForm));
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
        /// The caller's form is sent as given, with no service key added here, and the status rules
        /// match Register.
        /// </summary>
        public static Core.DataObjects.Status Unregister(Client.WebAPIClient api, AccountUnregisterForm accountRegisterForm)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var request = new JsonRequest(c_UnregisterURL, JsonConvert.SerializeObject(accountRegisterForm));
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
        /// The reply's OK flag is not checked, so an error body is also parsed as an
        /// AccountInfoModel. The result is null when disconnected, when sending or parsing throws,
        /// or when the body deserializes to null. An exception from IsConnected reaches the caller
        /// because that call sits outside the try.
        /// </summary>
        public static AccountInfoModel Get(Client.WebAPIClient api, string userName)
        {
            if (api.IsConnected())
            {
                try
                {
                    var form = new GetAccountInfoForm()
                    {
                        UserName = userName,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_GetAccountInfoURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    return JsonConvert.DeserializeObject<AccountInfoModel>(response.Body);
                }
                catch
                {}
            }

            return null;
        }
        
        /// <summary>
        /// Only a body reading "true" in any letter case counts: "True" lowers to "true" and
        /// returns true, while "false", " true" or a null body (which throws and is caught) give
        /// false. A disconnected client also gives false, which looks the same as "no such
        /// account".
        /// </summary>
        public static bool AccountExists(Client.WebAPIClient api, string userName)
        {
            if (api.IsConnected())
            {
                try
                {
                    var form = new AccountExistsForm()
                    {
                        UserName = userName,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_AccountExistURL, JsonConvert.SerializeObject(form));
                    var response = api.Post(request);

                    return response.Body.ToLower() == "true";
                }
                catch
                {}
            }

            return false;
        }
        
        /// <summary>
        /// The user name, entity key and service key travel together in one form. The status rules
        /// match Register.
        /// </summary>
        public static Core.DataObjects.Status GrantAccess(Client.WebAPIClient api, string userName, string entityKey)
        {
            Core.DataObjects.Status retVal = Core.DataObjects.Status.Pending;

            try
            {
                if (api.IsConnected())
                {
                    var form = new GrantAccessForm()
                    {
                        UserName = userName,
                        EntityKey = entityKey,
                        ServiceApiKey = Core.ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    var request = new JsonRequest(c_GrantAccessURL, JsonConvert.SerializeObject(form));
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
