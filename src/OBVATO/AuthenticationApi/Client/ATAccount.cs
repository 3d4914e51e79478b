/*
 * Static helpers for account operations on the authentication service. Each one builds a request
 * object, serializes it to JSON with Newtonsoft and posts it to a fixed relative endpoint through
 * the given AuthenticatioAPIClient, then reads the response. Every call first checks
 * api.IsConnected() and catches any exception, so a disconnected client or a failed request gives
 * false or null instead of an error. ChangeUserNameViewModel is the reply shape for both
 * username-change calls.
 */
using OBVATO.Core;
using OBVATO.Utilities;
using Newtonsoft.Json;
using System;
using System.Data;
using OBVATO.WebApi.Client;
using OBVATO.WebAPI.Core;

namespace OBVATO.AuthenticationApi.Client
{
	public class ATAccount
	{
		private const string c_ExistsUrl = "api/account/exists";
		private const string c_GetUrl = "api/account/get";
		private const string c_CreateUrl = "api/account/create";
		private const string c_ChangeUserNameUrl = "api/account/changeusername";

		/// <summary>
		/// Returns the server's boolean reply. False also comes back when the client is
		/// disconnected, the post throws or the body doesn't parse, so false alone doesn't prove
		/// the account is absent.
		/// </summary>
		public static bool Exists(AuthenticatioAPIClient api, string userName, string applicationKey)
		{
			bool res = false;
			if (api.IsConnected())
			{
				try
				{
					GetAccountInfo req = new GetAccountInfo
					{
						ApplicationId = applicationKey,
						UserName = userName
					};
					JsonRequest request = new JsonRequest(c_ExistsUrl, JsonConvert.SerializeObject(req));
					res = JsonConvert.DeserializeObject<bool>(api.Post(request).Body);
				}
				catch
				{
				}
			}

			return res;
		}

		public static AccountInfo Get(AuthenticatioAPIClient api, string userName, string applicationKey)
		{
			if (api.IsConnected())
			{
				try
				{
					GetAccountInfo req = new GetAccountInfo
					{
						ApplicationId = applicationKey,
						UserName = userName
					};
					JsonRequest request = new JsonRequest(c_GetUrl, JsonConvert.SerializeObject(req));
					return JsonConvert.DeserializeObject<AccountInfo>(api.Post(request).Body);
				}
				catch
				{
				}
			}

			return null;
		}

		/// <summary>
		/// Wraps the account with the application key and activation URL. Success is judged only by
		/// the response's OK flag, and the body is never read.
		/// </summary>
		public static bool Create(AuthenticatioAPIClient api, AccountInfo accountInfo, string entityActivationURL, string applicationKey)
		{
			if (api.IsConnected())
			{
				try
				{
					CreateAccountInfo ci = new CreateAccountInfo
					{
						ApplicationId = applicationKey,
						Account = accountInfo,
						EntityActivationURL = entityActivationURL
					};
					JsonRequest request = new JsonRequest(c_CreateUrl, JsonConvert.SerializeObject(ci));
					return api.Post(request).OK;
				}
				catch
				{
				}
			}

			return false;
		}

		/// <summary>
		/// Posts the names to the shared changeusername endpoint, passing changeInCurrentEntityOnly
		/// through as given. Returns null when disconnected or on any failure.
		/// </summary>
		public static ChangeUserNameViewModel ChangeUserName(AuthenticatioAPIClient api, string currentUserName, string newUserName, string entityKey, bool changeInCurrentEntityOnly)
		{
			if (api.IsConnected())
			{
				try
				{
					ChangeUserName req = new ChangeUserName
					{
						EntityKey = entityKey,
						CurrentUserName = currentUserName,
						NewUserName = newUserName,
						ChangeInCurrentEntityOnly = changeInCurrentEntityOnly,
					};
					JsonRequest request = new JsonRequest(c_ChangeUserNameUrl, JsonConvert.SerializeObject(req));
					return JsonConvert.DeserializeObject<ChangeUserNameViewModel>(api.Post(request).Body);
				}
				catch
				{
				}
			}

			return null;
		}

        /// <summary>
        /// Uses the same endpoint as ChangeUserName, but always limits the change to the current
        /// entity, records who asked and sets SingleStepMode to true.
        /// </summary>
        public static ChangeUserNameViewModel ChangeUserNameByAdmin(AuthenticatioAPIClient api, string currentUserName, string newUserName, string entityKey, string askedBy)
        {
            if (api.IsConnected())
            {
                try
                {
                    ChangeUserName req = new ChangeUserName
                    {
                        EntityKey = entityKey,
                        CurrentUserName = currentUserName,
                        NewUserName = newUserName,
                        ChangeInCurrentEntityOnly = true,
                        AskedBy = askedBy,
                        SingleStepMode = true
                    };
                    JsonRequest request = new JsonRequest(c_ChangeUserNameUrl, JsonConvert.SerializeObject(req));
                    return JsonConvert.DeserializeObject<ChangeUserNameViewModel>(api.Post(request).Body);
                }
                catch
                {
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Result of a username change: the outcome status, whether an activation email was resent, and
    /// a message.
    /// </summary>
    public class ChangeUserNameViewModel
    {
        public OBVATO.Core.DataObjects.Status Status { get; set; }

        public bool ActivationEmailResent { get; set; }

        public string Message { get; set; }
    }
}
