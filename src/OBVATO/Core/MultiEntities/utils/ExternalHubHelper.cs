/*
 * Talks to an external hub's account service for entities: it registers, unregisters and checks
 * accounts, and grants an account access to an entity. Each call builds a request and opens a
 * WebAPIClient on the hub URL from the supplied context's multi-entities configuration. It passes
 * that client to ATAccountForServices and disposes it when the call returns.
 * CreateAccountRegisterInfo and CreateAccountRegisterForm convert between AccountRegisterInfo,
 * split into physical and moral actor types, and the flat AccountRegisterForm sent to the hub.
 * They use ActorType 0 for physical actors and 1 for moral actors.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Configuration;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using OBVATO.WebApi.Client;

namespace OBVATO.Core.MultiEntities.utils
{
	/// <summary>
	/// External hub helper.
	/// </summary>
	public static class ExternalHubHelper
	{
        /// <summary>
        /// Shared by all callers of the static Log property and created on first use.
        /// </summary>
        private static Logger m_logger;//will be lazy loaded

		/// <summary>
		/// Change the owner of the given entity on the external hub
		/// </summary>
		/// <returns>The owner.</returns>
		/// <param name="entity">Entity.</param>
		/// <param name="newOwnerName">New owner name.</param>
		/// <param name="redirectUrl">Redirect URL.</param>
		public static OBVATO.Core.DataObjects.Status ChangeOwner(Entity entity, string newOwnerName, string redirectUrl)
		{
			return new OBVATO.Core.DataObjects.Status();
		}

        /// <summary>
        /// Registers the user on the authentication server. 
        /// </summary>
        /// <returns>The status of the registration</returns>
        /// <param name="registerInfo">All information needed to create the account on the authentication server.</param>
        /// <param name="entityKey">Entity key.</param>
        /// <param name="entityName">Entity name.</param>
        /// <param name="redirectUrl">Redirect URL.</param>
        /// <param name="entityCreationRedirectUrl"> the url where the user should be redirected in order to create a new entity</param>
        /// <param name="multiDBcontext">The Multi entities context.</param>
        /// <param name="dontSendWelcome">Do not send the confirmation mail (ex: when the email is validated as an invite email finally)</param>
        /// <remarks>
        /// The account is not immediately activated. An email is send to the new account. The email
        /// contains a link to activate the newly created account.
        /// </remarks>
        public static OBVATO.Core.DataObjects.Status Register(AccountRegisterInfo registerInfo, string entityKey, string entityName, string redirectUrl, string entityCreationRedirectUrl, OBVATO.Core.DataObjects.Context multiDBcontext, bool dontSendWelcome=false)
        {
            // Starts as Ok but is always replaced by the hub's answer below.
            OBVATO.Core.DataObjects.Status status = OBVATO.Core.DataObjects.Status.Ok;
            // The form carries the account data plus the entity key, entity name, both redirect
            // URLs, the welcome flag and a service API key.
            AccountRegisterForm registerForm = CreateAccountRegisterForm(registerInfo, entityKey, entityName, redirectUrl, entityCreationRedirectUrl, dontSendWelcome);
            // GetHubWebClient returns null when the context is null or has no hub URL. using
            // accepts a null resource and skips disposal, so the null client is handed on to
            // ATAccountForServices.
            using(WebAPIClient client = GetHubWebClient(multiDBcontext))
            {
                status = ATAccountForServices.Register(client, registerForm);
            }
            return status;
        }

        /// <summary>
        /// Creates the account register info.
        /// </summary>
        /// <returns>The account register info.</returns>
        /// <param name="registerForm">Register form.</param>
        public static AccountRegisterInfo CreateAccountRegisterInfo(AccountRegisterForm registerForm)
        {
            AccountRegisterInfo registerInfo = null;

            //actor info
            if(registerForm.ActorType == 0)
            {
                // ActorType 0 gives a physical actor; any other value, not only 1, gives a moral
                // actor.
                registerInfo = CreatePhysicalAccountRegisterInfo(registerForm);
            }
            else
            {
                registerInfo = CreateMoralAccountRegisterInfo(registerForm);
            }

            //General info
            registerInfo.AccessTypeCode = registerForm.AccessTypeCode;
            // Only the shared account fields are copied. The entity key and name, redirect URLs,
            // welcome flag and service API key exist on the form alone and are dropped here.
            registerInfo.ActivationConfigName = registerForm.ActivationConfigName;
            registerInfo.Email = registerForm.Email;
            registerInfo.ExternalId = registerForm.ExternalId;
            registerInfo.ExternalUserValidationClassName = registerForm.ExternalUserValidationClassName;
            registerInfo.LanguageIsoCode = registerForm.LanguageIsoCode;
            registerInfo.Password = registerForm.Password;
            registerInfo.PasswordIsTemporary = registerForm.PasswordIsTemporary;
            registerInfo.PostRegisterActionKey = registerForm.PostRegisterActionKey;
            registerInfo.RoleNames = registerForm.RoleNames;

            // Example: a form with ActorType 1 and Name and Email set yields an
            // AccountRegisterInfoMoralActor with that Name and Email. Passing it to
            // CreateAccountRegisterForm gives ActorType 1 again.
            return registerInfo;
        }

		/// <summary>
		/// Unregister an account.
		/// </summary>
		/// <returns>The unregister.</returns>
		/// <param name="user">Email of the user.</param>
        /// <param name="entityKey">Entity of the entity associated with the user.</param>
        public static OBVATO.Core.DataObjects.Status Unregister(UserLogin user, string entityKey)
		{
            OBVATO.Core.DataObjects.Status status = OBVATO.Core.DataObjects.Status.Ok;
            // The user's UserName is sent as the account e-mail, and the request carries the
            // service API key from ApiKeyHelpers.
            AccountUnregisterForm unregisterForm = new AccountUnregisterForm()
            {
                Email = user.UserName,
                EntityKey = entityKey,
                ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey()
            };            

            // The hub URL comes from the user's own context rather than from a separately supplied
            // multi-entities context.
            using (WebAPIClient client = GetHubWebClient(user.Context))
            {
                status = ATAccountForServices.Unregister(client, unregisterForm);
            }
            
            return status;
        }

        /// <summary>
        /// Determines whether an account exists.
        /// </summary>
        /// <returns><c>true</c> if account exists; otherwise, <c>false</c>.</returns>
        /// <param name="userName">User name.</param>
        /// <param name="multiDBcontext">The Multi entities context.</param>
        public static bool AccountExists(string userName, OBVATO.Core.DataObjects.Context multiDBcontext)
        {
            using (WebAPIClient client = GetHubWebClient(multiDBcontext))
            {
                // Returning inside using still disposes the client after the hub answers.
                return ATAccountForServices.AccountExists(client, userName);
            }
        }

        /// <summary>
        /// Grants the access to the given account to the given enetity
        /// </summary>
        /// <returns>The status of the operation</returns>
        /// <param name="userName">User name.</param>
        /// <param name="entityKey">Entity key.</param>
        /// <param name="multiDBContext">Context.</param>
        public static OBVATO.Core.DataObjects.Status GrantAccess(string userName, string entityKey, OBVATO.Core.DataObjects.Context multiDBContext)
        {
            using (WebAPIClient client = GetHubWebClient(multiDBContext))
            {
                // The status for this user name and entity key is returned as ATAccountForServices
                // gives it.
                return ATAccountForServices.GrantAccess(client, userName, entityKey);
            }
        }

        /// <summary>
        /// Return a new instance of a hub web client if hub is defined or null
        /// </summary>
        /// <returns>Web hub client configured</returns>
        /// <param name="context">Context.</param>
        private static WebAPIClient GetHubWebClient(OBVATO.Core.DataObjects.Context context)
        {
            // A null context short-circuits before GetMultiEntitiesConfig is called; the
            // configuration is then read a second time to build the client.
            if (context == null || string.IsNullOrEmpty(context.GetMultiEntitiesConfig().HubApiURL))
                return null;
            return new WebAPIClient(context.GetMultiEntitiesConfig().HubApiURL);
        }


        /// <summary>
        /// Creates the moral account register info.
        /// </summary>
        /// <returns>The moral account register info.</returns>
        /// <param name="registerForm">Register form.</param>
        private static AccountRegisterInfo CreateMoralAccountRegisterInfo(AccountRegisterForm registerForm)
        {
            // Only Name is set here; CreateAccountRegisterInfo fills in the general fields
            // afterwards.
            return new AccountRegisterInfoMoralActor()
            {
                Name = registerForm.Name
            };
        }

        /// <summary>
        /// Creates the physical account register info.
        /// </summary>
        /// <returns>The physical account register info.</returns>
        /// <param name="registerForm">Register form.</param>
        private static AccountRegisterInfo CreatePhysicalAccountRegisterInfo(AccountRegisterForm registerForm)
        {
            // Only the four person fields are set here; CreateAccountRegisterInfo fills in the
            // general fields afterwards.
            return new AccountRegisterInfoPhysicalActor()
            {
                FirstName = registerForm.FirstName,
                LastName = registerForm.LastName,
                Gender = registerForm.Gender,
                Title = registerForm.Title
            };
        }

        /// <summary>
        /// Creates the account register form.
        /// </summary>
        /// <returns>The account register form.</returns>
        /// <param name="registerInfo">Register info.</param>
        /// <param name="entityKey">Entity key.</param>
        /// <param name="entityName">Entity name.</param>
        /// <param name="redirectUrl">Redirect URL.</param>
        /// <param name="entityCreationRedirectUrl">the url where the user should be redirected in order to create a new entity</param>
        private static AccountRegisterForm CreateAccountRegisterForm(AccountRegisterInfo registerInfo, string entityKey, string entityName, string redirectUrl, string entityCreationRedirectUrl, bool dontSendWelcome)
        {
            // ActorType is 1 only for AccountRegisterInfoMoralActor and 0 for every other type,
            // which matches the test in CreateAccountRegisterInfo.
            AccountRegisterForm registerForm = new AccountRegisterForm()
            {
                AccessTypeCode = registerInfo.AccessTypeCode,
                ActivationConfigName = registerInfo.ActivationConfigName,
                Email = registerInfo.Email,
                ActorType = registerInfo is AccountRegisterInfoMoralActor ? 1 : 0,
                DontSendWelcome = dontSendWelcome,
                EntityCreationRedirectUrl = entityCreationRedirectUrl,
                EntityKey = entityKey,
                EntityName = entityName,
                ExternalId = registerInfo.ExternalId,
                ExternalUserValidationClassName = registerInfo.ExternalUserValidationClassName,
                LanguageIsoCode = registerInfo.LanguageIsoCode,
                Password = registerInfo.Password,
                PasswordIsTemporary = registerInfo.PasswordIsTemporary,
                PostRegisterActionKey = registerInfo.PostRegisterActionKey,
                RedirectUrl = redirectUrl,
                RoleNames = registerInfo.RoleNames,
                ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey()
            };

            // The type-specific names follow the same split. A moral actor contributes Name;
            // anything else is read as a physical actor and contributes last name, first name,
            // gender and title.
            if(registerInfo is AccountRegisterInfoMoralActor)
            {
                registerForm.Name = registerInfo.CastTo<AccountRegisterInfoMoralActor>().Name;                
            }
            else
            {
                AccountRegisterInfoPhysicalActor physicalActor = registerInfo.CastTo<AccountRegisterInfoPhysicalActor>();
                registerForm.LastName = physicalActor.LastName;
                registerForm.FirstName = physicalActor.FirstName;
                registerForm.Gender = physicalActor.Gender;
                registerForm.Title = physicalActor.Title;
            }

            return registerForm;
        }

		#region Properties

        /// <summary>
        /// Logger object as a singleton
        /// </summary>
        /// <value>The log.</value>
        private static Logger Log
        {
            get
            {
                // The logger is created once on first use and kept in the static field.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.MultiEntities.utils.ExternalHubHelper");

                return m_logger;
            }
        }
		#endregion
	}
}
