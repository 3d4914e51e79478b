using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using OBVATO.AuthenticationApi.Client;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.Core.Types;
using OBVATO.Licensing;
using OBVATO.Utilities;
using OBVATO.Utilities.Configuration;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.WebApi.Client;
using Newtonsoft.Json;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    /// <summary>
    /// Client account management.
    /// </summary>
    public class BTAccount
    {
        #region First Account Account

        /// <summary>
        /// Key that will be replaced by the activation key in urls.
        /// </summary>
        public const string c_ActivationKeyField = "{ACTIVATION_KEY}";

        /// <summary>
        /// Key that will be replaced by the reset password key in urls.
        /// </summary>
        public const string c_ResetKeyField = "{RESET_PWD_KEY}";

        public const string c_CreateField = "{CREATE_ACCOUNT_KEY}";

        /// <summary>
        /// General key in urls.
        /// </summary>
        public const string c_GenericField = "{0}";

        /// <summary>
        /// Create a new account for an entity.
        /// </summary>
        /// <param name="actorId">Id of an existing actor.</param>
        /// <param name="email">Email address used for accessing the data.</param>
        /// <param name="entityKey">Entity's key.</param>
        /// <param name="entityName">Entity's name used in the activation email to identify the entity.</param>
        /// <param name="redirectUrl">Url redirected after the account activation.
        /// It should contain the {0} variable which will be replaced by the activation key.</param>
        /// <param name="entityContext">The entity's database context.</param>
        /// <param name="multiDBcontext">The multi database context</param>
        /// <param name="dontSendWelcome">If true, a welcome email will not be sent for existing users.</param>
        /// <returns></returns>
        public static Status Register(int actorId, string email, string entityKey, string entityName, string redirectUrl, Context entityContext, Context multiDBcontext, bool dontSendWelcome = false)
        {
            Status s = Status.UnknownError;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "Register"))
            {
                var p = Preconditions.Create();
                p.Requires(actorId != 0, "actorId is not defined!");
                p.Requires(!string.IsNullOrWhiteSpace(email), "email is not defined!");
                p.Requires(multiDBcontext != null, "context is not defined!");

                if (!p.CheckNoThrowException())
                {
                    mLog.Error("Invalid arguments!");
                    return Status.InvalidParameter;
                }

                Actor actor = ActorCreator.Instance.Create(actorId, entityContext);
                if (actor == null)
                {
                    mLog.Error("Invalid actor id!");
                    return Status.InvalidParameter;
                }

                AccountRegisterInfo registerInfo = AccountRegisterInfo.CreateWithTempPassword(email, actor);
                s = Register(registerInfo, entityKey, entityName, redirectUrl, null, multiDBcontext, dontSendWelcome);
            }

            return s;

        }

        /// <summary>
        /// Create a new account for an entity.
        /// </summary>
        /// <param name="registerInfo">The register information.</param>
        /// <param name="entityKey">Entity's key.</param>
        /// <param name="entityName">Entity's name used in the activation email to identify the entity.</param>
        /// <param name="redirectUrl">Url redirected after the account activation.
        /// It should contain the {0} variable which will be replaced by the activation key.</param>
        /// <param name="entityCreationRedirectUrl">The entity creation redirect URL.</param>
        /// <param name="multiDBcontext">The multi database context</param>
        /// <param name="dontSendWelcome">If true, a welcome email will not be sent for existing users.</param>
        /// <returns></returns>
        public static Status Register(AccountRegisterInfo registerInfo, string entityKey, string entityName, string redirectUrl, string entityCreationRedirectUrl, Context multiDBcontext, bool dontSendWelcome = false)
        {
            Status s = Status.UnknownError;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "Register"))
            {
                var p = Preconditions.Create();
                p.Requires(registerInfo != null, "registerInfo is not defined!");
                p.Requires(multiDBcontext != null, "context is not defined!");

                if (!p.CheckNoThrowException())
                {
                    mLog.Error("Invalid arguments!");
                    return Status.InvalidParameter;
                }

                if (!registerInfo.IsValid())
                {
                    mLog.Error("Invalid object!");
                    return Status.ValidationError;
                }

                // On remote infrastructure, registration is delegated to the external hub, and the
                // local lock and transaction are not used.
                if (multiDBcontext.GetIsRemoteInfra() == true)
                {
                    return ExternalHubHelper.Register(registerInfo, entityKey, entityName, redirectUrl, entityCreationRedirectUrl, multiDBcontext, dontSendWelcome);
                }

                // Taking a database lock named after the email inside the transaction serialises
                // concurrent registrations of the same address. Without it, two requests could
                // both see the account as missing and both create it.
                s = multiDBcontext.Storage.Transaction(() =>
                {
                    //Lock the user
                    Status r = multiDBcontext.Storage.SetLock(UserLogin.GetDBLockName(registerInfo.Email));
                    if (r != Status.Succeeded)
                    {
                        return r;
                    }

                    //Register it
                    return DoRegister(registerInfo, entityKey, entityName, redirectUrl, entityCreationRedirectUrl, multiDBcontext, dontSendWelcome);

                }, false);
            }
            
            return s;

        }

        /// <summary>
        /// Create a new account for an entity.
        /// </summary>
        /// <param name="user">A new user.</param>
        /// <param name="activationUrl">Url redirected after the account activation.
        /// It should contain the {0} variable which will be replaced by the activation key.</param>
        /// <param name="entityKey">Entity's key.</param>
        /// <param name="multiDBcontext">The multi database context</param>
        /// <param name="dontSendWelcome">If true, a welcome email will not be sent for existing users.</param>
        /// <returns></returns>
        public static Status Register(UserLogin user, string activationUrl, string entityKey, Context multiDBcontext,  bool dontSendWelcome = false)
        {
            Status s = Status.UnknownError;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "Register"))
            {
                var p = Preconditions.Create();
                p.Requires(user != null, "user is not defined!");
                p.Requires(multiDBcontext != null, "context is not defined!");

                if (!p.CheckNoThrowException())
                {
                    mLog.Error("Invalid arguments!");
                    return Status.InvalidParameter;
                }

                Entity entityRef = BTEntity.Get(entityKey, multiDBcontext);

                AccountRegisterInfo registerInfo;
                // On local infrastructure, an existing user only gets access to the entity and a
                // welcome email. A new user goes through the full registration with a temporary
                // password.
                if (multiDBcontext.GetIsRemoteInfra() != true && BTUserLogin.Exists(user.UserName, multiDBcontext))
                {
                    UserLogin userRef = BTUserLogin.FindByUserName(user.UserName, true, multiDBcontext);
                    s = BTEntity.GrantAccess(entityRef, userRef, DataPermissionAccess.Create);

                    if (s == Status.Succeeded && !dontSendWelcome)
                    {
                        BTJobDef.ScheduleSendWelcomeEmail(user, entityRef, multiDBcontext);
                    }

                    return s;
                }

                registerInfo = AccountRegisterInfo.CreateWithTempPassword(user.UserName, user.Actor);


                s = Register(registerInfo, entityKey, string.Empty, activationUrl, null, multiDBcontext, dontSendWelcome);
            }
            return s;
        }

        /// <summary>
        /// Removes an account from a entity.
        /// </summary>
        /// <param name="user">The user account.</param>
        /// <param name="entityKey">The entity's key.</param>
        /// <param name="multiDBcontext">The multi databse context.</param>
        /// <returns></returns>
        public static Status Unregister(UserLogin user, string entityKey, Context multiDBcontext)
        {
            //Check if we remove the user from the hub
            var isHub = multiDBcontext.GetIsRemoteInfra();
            if(isHub == true)
            {
                // Removing a user through the hub requires the caller's context to hold the
                // DataPermission feature grant.
                if (PermissionManager.Instance.GetAccess(typeof(DataPermission), (int)CoreLoginEntity.DataPermission, user.Context) != FeaturePermissionAccess.Grant)
                {
                    return Status.HubNoAccessToAccounts;
                }

                return ExternalHubHelper.Unregister(user, entityKey);
            }

            // Unregistering a user who does not exist counts as success, so repeated calls do
            // nothing.
            if(BTUserLogin.Exists(user.UserName, multiDBcontext) == false)
            {
                return Status.Succeeded;
            }
            else
            {
                return BTEntity.RevokeAccess(entityKey, user.UserName, user.Context, multiDBcontext);
            }
        }

        /// <summary>
        /// Activates an account.
        /// </summary>
        /// <param name="key">The actionvation key for the account.</param>
        /// <param name="password">New user password.</param>
        /// <param name="context">Context.</param>
        /// <returns>
        /// The status.
        /// </returns>
        public static Status Activate(string key, string password, Context context)
        {
            string uselessUrl = null;
            return Activate(key, password, context, true, out uselessUrl);
        }

        /// <summary>
        /// Activates an account.
        /// </summary>
        /// <param name="key">The actionvation key for the account.</param>
        /// <param name="password">New user password.</param>
        /// <param name="context">Context.</param>
        /// <param name="entityActivationUrl">The url to use to activate the associated JurisMandat entity.</param>
        /// <returns>
        /// The status.
        /// </returns>
        /// <remarks>If an entity has been selected when registerring the user, <paramref name="entityActivationUrl"/>
        /// will be set to url to use to activate the associated JurisMandat entity.</remarks>
        public static Status Activate(string key, string password, Context context, out string entityActivationUrl)
        {
            entityActivationUrl = null;
            return Activate(key, password, context, false, out entityActivationUrl);
        }

        private static Status Activate(string key, string password, Context context, bool sendEntityActivationEmail, out string entityActivationUrl)
        {
            Preconditions p = Preconditions.Create();
            entityActivationUrl = null;

            p.Requires(context != null, "context is not defined!");
            p.Requires(!string.IsNullOrWhiteSpace(password), "password is not defined");
            p.Requires(!string.IsNullOrWhiteSpace(key), "key is not defined");

            if(!p.CheckNoThrowException())
            {
                return Status.InvalidParameter;
            }

            Status s = Status.Succeeded;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "Activate"))
            {
                try
                {
                    AccountActivationAction action = BTAction.Get(key, context).CastTo<AccountActivationAction>();
                    if (action == null)
                    {
                        //Normal activation fails, the key doesn't exists
                        mLog.Error("{0} is an unknown key!", key);
                        return Status.AccountKeyNotFound;
                    }

                    UserLogin user = GetById(action.UserId, context);

                    //Add the restricted users role if there is no roles.
                    Role role = BTRole.GetBySystemId(RoleSystemId.RestrictedUsers, context);
                    // The restricted-users role is added only when the user has no role at all, so
                    // existing roles are never widened. The links are refreshed so that the save
                    // below sees the new role.
                    if (!user.RoleLinks.Any())
                    {
                        BTRole.AddUser(role, user.Id, context);
                        user.RoleLinks.Refresh();
                    }

                    //Try to set a new password.
                    user.IsEnabled = true;
                    user.Password = password;
                    // The key is deleted only after a successful save, so a failed activation can
                    // be retried with the same key.
                    s = user.Save();
                    if (s != Status.Succeeded)
                    {
                        return s;
                    }

                    //remove the action key
                    BTKeyValueStore.Delete(key, context, true);

                    // An entity chosen at registration is attached after activation. The public
                    // overload without an out URL emails the entity activation link, and the other
                    // overload returns that link to the caller instead.
                    if (!string.IsNullOrEmpty(action.EntityActivationConfigName))
                    {
                        s = AssignNewEntity(user.UserName, action.EntityActivationConfigName, action.EntityActivationURL, context, sendEntityActivationEmail, out entityActivationUrl);
                    }

                }
                catch (Exception e)
                {
                    mLog.Error(e.Message);
                    s = Status.UnknownError;
                }
            }

            return s;
        }

        /// <summary>
        /// Assigns a new entity to an exiting user account. It will redirect the user on the entity's system after the activation process.
        /// </summary>
        /// <param name="email">The user email.</param>
        /// <param name="configName">The related config name.</param>
        /// <param name="activationUrl">Url redirected after the entity activation.
        /// It should contain the {0} variable which will be replaced by the activation key.</param>
        /// <param name="multiDBcontext">The multi database context</param>
        /// <returns></returns>
        public static Status AssignNewEntity(string email, string configName, string activationUrl, Context multiDBcontext)
        {
            string uselessUrl = null;
            return AssignNewEntity(email, configName, activationUrl, multiDBcontext, true, out uselessUrl);
        }

        /// <summary>
        /// Assigns a new entity to an existing user account. It will redirect the user on the entity's system after the activation process.
        /// </summary>
        /// <param name="email">The user email.</param>
        /// <param name="configName">The related config name.</param>
        /// <param name="activationUrl">Url redirected after the entity activation.
        /// It should contain {0} which will be replaced by the action key.</param>
        /// <param name="multiDBcontext">The multi database context</param>
        /// <param name="entityActivationUrl">The url to use to activate the associated JurisMandat entity.</param>
        /// <returns></returns>
        /// <remarks>If an entity has been selected when registerring the user, <paramref name="entityActivationUrl"/>
        /// will be set to url to use to activate the associated JurisMandat entity.</remarks>
        private static Status AssignNewEntity(string email, string configName, string activationUrl, Context multiDBcontext,
            bool sendEntityActivationEmail, out string entityActivationUrl)
        {
            entityActivationUrl = null;
            Preconditions p = Preconditions.Create();
            p.Requires(multiDBcontext != null, "multiDBcontext is not defined!");
            p.Requires(!string.IsNullOrWhiteSpace(email), "key is not defined");
            p.Requires(!string.IsNullOrWhiteSpace(activationUrl), "activationUrl is not defined!");
            // The URL must contain {0}, because it is replaced by the new entity activation action
            // key.
            p.Requires(activationUrl.Contains(c_GenericField), "activationUrl does not contains the {0}!");

            if (!p.CheckNoThrowException())
            {
                return Status.InvalidParameter;
            }

            Status s = Status.Succeeded;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "AssignNewEntity"))
            {
                UserLogin user = UserLogin.Load(email, multiDBcontext);
                if (user == null)
                {
                    return Status.AccountKeyNotFound;
                }

                EntityActivationAction action = new EntityActivationAction { UserId = user.Id, ConfigName = configName };

                string actionKey = BTAction.Add(action, multiDBcontext);
                if (actionKey == null)
                {
                    mLog.Error("Unable to add entity activation action!");
                    s = Status.UnknownError;
                }

                if (sendEntityActivationEmail)
                {
                    s = BTJobDef.ScheduleSendEntityActivationEmail(user, activationUrl.Replace(c_GenericField, actionKey), multiDBcontext);
                }
                else
                {
                    entityActivationUrl = activationUrl.Replace(c_GenericField, actionKey);
                }
            }

            return s;

        }

        /// <summary>
        /// Get a user by email.
        /// </summary>
        /// <param name="email">The user's email.</param>
        /// <param name="multiDBcontext">The multi database context</param>
        /// <returns></returns>
        public static UserLogin Get(string email, Context multiDBcontext)
        {
            Preconditions.Create().Requires(multiDBcontext != null, "multiDBcontext is not defined!")
                    .Requires(!string.IsNullOrWhiteSpace(email), "email is not defined").Check();

            UserLogin u = new UserLogin(multiDBcontext);
            // The user name is matched case-insensitively. A missing user throws
            // UnknownUserException, which callers such as SendResetPasswordEmail use to branch.
            Status s = u.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.UserName, email, Criterion.Operators.IsCaseInsensitive));

            if(s != Status.Succeeded)
            {
                throw new UnknownUserException();
            }

            return u;
        }

        /// <summary>
        /// Sends an email which contains a link with a key which will allow the user to reset its password.
        /// </summary>
        /// <param name="email">Email address used for accessing the data.</param>
        /// <param name="resetPasswordUrl">Url redirected page which will activate the key.
        /// It should contain the {RESET_PWD_KEY} variable which will be replaced by the reset password key.</param>
        /// <param name="multiDBcontext">The multi database context</param>
        /// <returns>
        /// The status.
        /// </returns>
        public static Status SendResetPasswordEmail(string email, string resetPasswordUrl, Context multiDBcontext)
        {
            Preconditions p = Preconditions.Create();
            p.Requires(multiDBcontext != null, "multiDBcontext is not defined!");
            p.Requires(!string.IsNullOrWhiteSpace(email), "email is not defined");
            p.Requires(!string.IsNullOrWhiteSpace(resetPasswordUrl), "resetPasswordUrl is not defined");
            // The URL must contain {RESET_PWD_KEY}, because that placeholder is where the reset
            // key goes.
            p.Requires(resetPasswordUrl.Contains(c_ResetKeyField), "resetPasswordUrl does not contains the {RESET_PWD_KEY}!");

            if (!p.CheckNoThrowException())
            {
                return Status.InvalidParameter;
            }

            Status s = Status.Succeeded;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "SendResetPasswordEmail"))
            {
                try
                {
                    //1- Search by email
                    UserLogin user = Get(email, multiDBcontext);
                    string lang = multiDBcontext.Culture.TwoLetterISOLanguageName;

                    //If the user did not registerd, send an activation email instead.
                    if (!user.IsEnabled)
                    {
                        return TryResendActivationEmail(user, resetPasswordUrl.Replace(c_ResetKeyField, c_GenericField));
                    }

                    //2- Retrieve the actor
                    Actor actor = user.ActorId > 0 ? ActorCreator.Instance.Create(user.ActorId, multiDBcontext) : null;
                    if (actor != null)
                    {
                        lang = actor.Language.Code;
                    }

                    //3- Create a ResetPassworAction
                    string actionKey = null;
                    ResetPasswordAction action = new ResetPasswordAction { UserId = user.Id };
                    actionKey = BTAction.Add(action, multiDBcontext);

                    // If no action could be stored, the method returns with the initial Succeeded
                    // status and no email is sent.
                    if (string.IsNullOrEmpty(actionKey))
                    {
                        mLog.Error("Unable to add a ResetPasswordAction.");
                        return s;
                    }

                    //get the entity's configname to get entity email template if any
                    var entities = BTEntity.GetEntities(user.UserName, multiDBcontext);
                    // An entity-specific template is used only when the user belongs to exactly
                    // one entity. Otherwise the default template applies.
                    string entityKey = (entities!=null && entities.Count() == 1 ? entities.First().Key : null);
                    var emailTemplate = multiDBcontext.GetMultiEntitiesConfig().GetEmailTemplate(EmailTemplateEnum.ResetPasswordTemplate, entityKey);
                    var templateFolderPath = BTJobDef.GetTemplateFolderPath(EmailTemplateEnum.ResetPasswordTemplate, entityKey, multiDBcontext);
                    s = BTJobDef.ScheduleSendResetPasswordEmail(user.UserName, actor, resetPasswordUrl.Replace(c_ResetKeyField, actionKey), emailTemplate, multiDBcontext, templateFolderPath);

                }
                catch (UnknownUserException)
                {
                    s = TryResendCreateAccountEmail(email, resetPasswordUrl, multiDBcontext);

                    //if not, send a "you don't have an account" email.
                    if (s == Status.AccountKeyNotFound)
                    {
                        s = SendNoAccountEmail(email, resetPasswordUrl, multiDBcontext);
                    }
                }
                catch (Exception e)
                {
                    mLog.Error(e.Message);
                    s = Status.UnknownError;
                }
            }


            return s;

        }

        /// <summary>
        /// Gets the specified user.
        /// </summary>
        /// <param name="id">The user id.</param>
        /// <param name="context">The context.</param>
        /// <returns>The user.</returns>
        public static UserLogin GetById(int id, Context context)
        {
            Preconditions.Create().Requires(context != null, "context is not defined!")
                    .Requires(id != 0, "id is not defined").Check();

            UserLogin u = new UserLogin(context);
            Status s = u.Load(new Criterion(CoreLoginEntity.UserLogin, StandardAttributes.Id, id));

            if (s != Status.Succeeded)
            {
                // Throws, rather than returning null, so that every caller handles a missing user
                // through its catch block.
                throw new UnknownUserException(CoreStrings.InvalidLoginOrPassword);
            }

            return u;
        }

        /// <summary>
        /// Resets a user password.
        /// </summary>
        /// <param name="newPassword">New user password.</param>
        /// <param name="key">User key.</param>
        /// <param name="context">Database context.
        /// It should contain the {RESET_PWD_KEY} variable which will be replaced by the reset password key.</param>
        /// <returns>
        /// The status.
        /// </returns>
        public static Status ResetPassword(string newPassword, string key, Context context)
        {
            Preconditions p = Preconditions.Create();
            p.Requires(context != null, "context is not defined!");
            p.Requires(!string.IsNullOrWhiteSpace(newPassword), "newPassword is not defined");
            p.Requires(!string.IsNullOrWhiteSpace(key), "key is not defined");

            if (!p.CheckNoThrowException())
            {
                return Status.InvalidParameter;
            }

            Status s = Status.Succeeded;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "SendResetPasswordEmail"))
            {
                try
                {
                    ResetPasswordAction action = BTAction.Get(key, context).CastTo<ResetPasswordAction>();
                    if(action == null)
                    {
                        //Normal activation fails, the key doesn't exists
                        mLog.Error("{0} is an unknown key!", key);
                        return Status.AccountKeyNotFound;
                    }

                    UserLogin user = GetById(action.UserId, context);
                    user.Password = newPassword;
                    // Resetting also clears password expiry, enables the account and resets the
                    // password change attempt counter. Like activation, the key is removed only
                    // after a successful save.
                    user.LastPasswordChange = DateTime.Now;
                    user.PwdIsExpired = false;
                    user.IsEnabled = true;
                    s = user.Save();
                    BTUserLogin.ResetChangeAttempts(UserLoginChangeAction.Password, user);
                    if(s != Status.Succeeded)
                    {
                        return s;
                    }

                    //Remove the action key
                    BTKeyValueStore.Delete(key, context, true);

                }
                catch (Exception e)
                {
                    mLog.Error(e.Message);
                    s = Status.UnknownError;
                }
            }

            return s;

        }

        /// <summary>
        /// Gets the entity activation config name.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="multiDBContext">The multi database context.</param>
        /// <returns></returns>
        public static string GetEntityActivationConfigName(string userName, Context multiDBContext)
        {
            Preconditions.Create().Requires(multiDBContext != null, "multiDBcontext is not defined!")
                    .Requires(!string.IsNullOrWhiteSpace(userName), "key is not defined").Check();

            EntityActivationAction action = BTAction.GetPostLoginAction(userName, multiDBContext).CastTo<EntityActivationAction>();
            if (action == null)
            {
                return null;
            }

            return action.ConfigName;
        }

        /// <summary>
        /// Deletes the entity activation configuration name.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="multiDBContext">The multi database context.</param>
        /// <returns></returns>
        public static Status DeleteEntityActivationConfigName(string userName, Context multiDBContext)
        {
            Preconditions.Create().Requires(multiDBContext != null, "multiDBcontext is not defined!")
                    .Requires(!string.IsNullOrWhiteSpace(userName), "key is not defined").Check();

            return BTKeyValueStore.Delete(GetPostLoginKey(userName), multiDBContext, true);
        }

        /// <summary>
        /// Sends an email which contains a link with a key which will allow the user to create an account.
        /// </summary>
        /// <param name="email">Email address used for accessing the data.</param>
        /// <param name="redirectUrl">Url redirected page which will activate the key.
        /// It should contain the {CREATE_ACCOUNT_KEY} variable which will be replaced by the create account key.</param>
        /// <param name="action">The action that will be redirected when the account is created.</param>
        /// <param name="multiDBcontext">The multi database context</param>
        /// <returns></returns>
        public static Status SendCreateAccountEmail(string email, string redirectUrl, BaseAction action, Context multiDBcontext)
        {
            Preconditions p = Preconditions.Create();
            p.Requires(multiDBcontext != null, "multiDBcontext is not defined!");
            p.Requires(!string.IsNullOrWhiteSpace(email), "email is not defined");
            p.Requires(!string.IsNullOrWhiteSpace(redirectUrl), "redirectUrl is not defined");
            // The URL must contain {CREATE_ACCOUNT_KEY}, because it is replaced by the key of the
            // create action.
            p.Requires(redirectUrl.Contains(c_CreateField), "redirectUrl does not contains the {CREATE_ACCOUNT_KEY}!");

            if (!p.CheckNoThrowException())
            {
                return Status.InvalidParameter;
            }

            Status s = Status.Succeeded;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "SendCreateAccountEmail"))
            {
                try
                {
                    string lang = multiDBcontext.Culture.TwoLetterISOLanguageName;
                    string postRegisterActionKey = null;

                    //Add the post action if any
                    if (action != null)
                    {
                        postRegisterActionKey = BTAction.Add(action, multiDBcontext);
                        if (string.IsNullOrEmpty(postRegisterActionKey))
                        {
                            mLog.Error("Unable to add the action.");
                            return s;
                        }
                    }

                    //Create a create action
                    string actionKey = null;
                    CreateAccountAction createAction = new CreateAccountAction { Email = email, PostRegisterActionKey = postRegisterActionKey };
                    actionKey = BTAction.Add(createAction, multiDBcontext);

                    //Schedule the email
                    s = BTJobDef.ScheduleSendCreateAccountEmail(email, redirectUrl.Replace(c_CreateField, actionKey), lang, multiDBcontext);

                }
                catch (UnknownUserException)
                {
                    mLog.Error("{0} is an unknown user!", email);
                    s = Status.AccountKeyNotFound;
                }
                catch (Exception e)
                {
                    mLog.Error(e.Message);
                    s = Status.UnknownError;
                }
            }


            return s;

        }

        /// <summary>
        /// Sends the change user name email.
        /// </summary>
        /// <param name="currentUserName">Name of the current user.</param>
        /// <param name="newUserName">New name of the user.</param>
        /// <param name="changeUserNameUrl">The change user name URL.</param>
        /// <param name="multiDBcontext">The multi database context.</param>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="changeInCurrentEntityOnly">The change in current entity only.</param>
        /// <param name="isFirstStep"></param>
        /// <param name="singleStepMode">True to use single step mode.</param>
        /// <param name="askedBy">User name of the user who is asking this change. Defaults to null. Parameter for single step mode.</param>
        /// <returns>Status code.</returns>
        public static Status SendChangeUserNameEmail(string currentUserName, string newUserName, string changeUserNameUrl, Context multiDBcontext, string entityKey, bool changeInCurrentEntityOnly,
            bool isFirstStep = true, bool singleStepMode = false, string askedBy = null)
        {
            Preconditions p = Preconditions.Create();
            p.Requires(multiDBcontext != null, "multiDBcontext is not defined!");
            p.Requires(!string.IsNullOrWhiteSpace(currentUserName), "currentUserName is not defined");
            p.Requires(!string.IsNullOrWhiteSpace(newUserName), "newUserName is not defined");
            p.Requires(!string.IsNullOrWhiteSpace(changeUserNameUrl), "changeUserNameUrl is not defined");
            p.Requires(changeUserNameUrl.Contains(c_GenericField), $"changeUserNameUrl does not contains the {c_GenericField}!");

            if (!p.CheckNoThrowException())
            {
                return Status.InvalidParameter;
            }

            Status s = Status.Succeeded;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "SendChangeUserName"))
            {
                try
                {
                    // A global change must not take a user name already in use. An entity-only
                    // change skips this check.
                    if (!changeInCurrentEntityOnly && !BTUserLogin.CanChangeUserName(currentUserName, newUserName, multiDBcontext))
                    {
                        return Status.UserLoginUserNameAlreadyUsed;
                    }

                    //1- Search by email
                    UserLogin user = Get(currentUserName, multiDBcontext);
                    string lang = multiDBcontext.Culture.TwoLetterISOLanguageName;

                    //2- Retrieve the actor
                    Actor actor = user.ActorId > 0 ? ActorCreator.Instance.Create(user.ActorId, multiDBcontext) : null;
                    if (actor != null)
                    {
                        lang = actor.Language.Code;
                    }

                    //3- Create a ChangeUserNameAction
                    string actionKey = null;
                    ChangeUserNameAction action = new ChangeUserNameAction
                    {
                        CurrentUserName = currentUserName,
                        NewUserName = newUserName,
                        ChangeInCurrentEntityOnly = changeInCurrentEntityOnly,
                        IsFirstStep = isFirstStep && !singleStepMode,
                        ChangeUserNameUrl = changeUserNameUrl,
                        EntityKey = entityKey
                        
                    };

                    // In single-step mode, the stored action, the template choice and the flag
                    // passed to the email job all see false.
                    if (singleStepMode)
                    {
                        isFirstStep = false;
                    }

                    actionKey = BTAction.Add(action, multiDBcontext);

                    if (string.IsNullOrEmpty(actionKey))
                    {
                        mLog.Error("Unable to add a ChangeUserNameAction.");
                        return s;
                    }

                    //3 - Schedule the send email call
                    string emailTemplateName = null;

                    // Single-step mode takes precedence over isFirstStep when the email template
                    // is chosen.
                    if (singleStepMode)
                    {
                        emailTemplateName = EmailTemplateEnum.ChangeUsernameTemplateAskedBy;
                    }
                    else if (isFirstStep)
                    {
                        emailTemplateName = EmailTemplateEnum.ChangeUsernameTemplateCurrent;
                    }
                    else
                    {
                        emailTemplateName = EmailTemplateEnum.ChangeUserNameTemplate;
                    }

                    var emailTemplate = multiDBcontext.GetMultiEntitiesConfig().GetEmailTemplate(emailTemplateName, entityKey);
                    var templateFolderPath = BTJobDef.GetTemplateFolderPath(emailTemplateName, entityKey, multiDBcontext);
                    // string.Format is used here, so the URL must not contain other brace pairs.
                    // For example "/change?k={0}" with key "abc" gives "/change?k=abc".
                    s = BTJobDef.ScheduleSendChangeUserNameEmail(currentUserName, newUserName, actor, string.Format(changeUserNameUrl, actionKey), emailTemplate, multiDBcontext, templateFolderPath, isFirstStep, askedBy);
                }
                catch (UnknownUserException c)
                {
                    mLog.Error(c.Message);
                    s = Status.AccountKeyNotFound;
                }
                catch (Exception e)
                {
                    mLog.Error(e.Message);
                    s = Status.UnknownError;
                }
            }

            return s;

        }

        /// <summary>
        /// Changes the username of the user.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="multiDBContext">The multi database context.</param>
        /// <param name="userLoginErrorMsg">The user login error MSG.</param>
        /// <param name="jobDefId">The job definition identifier.</param>
        /// <param name="newUserName">New user's name.</param>
        /// <returns></returns>
        public static Status ChangeUserName(string key, Context multiDBContext, out string userLoginErrorMsg, out int? jobDefId, out string newUserName)
        {
            jobDefId = null; userLoginErrorMsg = string.Empty;
            newUserName = string.Empty;
            Preconditions p = Preconditions.Create();
            p.Requires(multiDBContext != null, "multiDBcontext is not defined!");
            p.Requires(!string.IsNullOrWhiteSpace(key), "key is not defined");

            if (!p.CheckNoThrowException())
            {
                return Status.InvalidParameter;
            }

            Status s = Status.Succeeded;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "ChangeUserName"))
            {
                try
                {
                    ChangeUserNameAction action = BTAction.Get(key, multiDBContext).CastTo<ChangeUserNameAction>();
                    if (action == null)
                    {
                        s = Status.AccountKeyNotFound;
                        userLoginErrorMsg = CoreStrings.ErrorStatusNotFound;
                        goto EndMethod;
                    }

                    // For the first step, the confirmation email for the second step is sent and
                    // the method returns right away. That return bypasses EndMethod, so the
                    // first-step key is not deleted here.
                    if (action.IsFirstStep)
                    {
                        return SendChangeUserNameEmail(action.CurrentUserName, action.NewUserName, action.ChangeUserNameUrl, multiDBContext, action.EntityKey, action.ChangeInCurrentEntityOnly, false);
                    }

                    newUserName = action.NewUserName;
                    s = ChangeUserName(action.CurrentUserName, action.NewUserName, multiDBContext, action.ChangeInCurrentEntityOnly ? action.EntityKey : null, out userLoginErrorMsg, out jobDefId);
                    if (s != Status.Succeeded)
                    {
                        // Any failure status from the rename is collapsed to UnknownError. The
                        // detailed message that ChangeUserName wrote into userLoginErrorMsg is
                        // overwritten.
                        s = Status.UnknownError;
                        userLoginErrorMsg = MutliEntitiesCoreStrings.ErrUnableChangeUserOnAuth;
                        goto EndMethod;
                    }
                }
                catch (Exception e)
                {
                    mLog.Error(e.Message);
                    userLoginErrorMsg = CoreStrings.ErrorStatusUnknownError;
                    s = Status.UnknownError;
                }
            }

            // Reached on success, on failure and on an unknown key, so a second-step key can be
            // used only once whatever the outcome. An exception also falls through to this label.
            EndMethod:
            //remove the action key
            if (!string.IsNullOrWhiteSpace(key))
            {
                BTKeyValueStore.Delete(key, multiDBContext, true);
            }

            return s;


        }

        /// <summary>
        /// Check if an account already exists.
        /// </summary>
        /// <param name="userName">The username.</param>
        /// <param name="multiDBContext">The multi database context.</param>
        /// <returns></returns>
        public static bool Exists(string userName, Context multiDBContext)
        {
            //Check if we check the existense in the remote hub.
            if (multiDBContext.GetIsRemoteInfra() == true)
            {
                return ExternalHubHelper.AccountExists(userName, multiDBContext);
            }

            //Check in local jurisMandat DB
            return BTUserLogin.Exists(userName, multiDBContext);
        }

        /// <summary>
        /// Creates an account.
        /// </summary>
        /// <param name="newAccount">The new account.</param>
        /// <param name="multiDBContext">The multi databse context.</param>
        /// <param name="urlRedirect">The URL redirect to use when sending the invitation email.</param>
        /// <param name="existInHub">Flag indicates if the user already exists in the credential hub.
        /// Used by the user web api and comes from "E-mail already used:..."</param>
        /// <returns>The operation status and an optional error message</returns>
        public static Tuple<Status, string> CreateAccount(Account newAccount, Context multiDBContext, string urlRedirect, bool existInHub)
        {
            if (string.IsNullOrWhiteSpace(newAccount.Email))
            {
                return new Tuple<Status, string>(Status.ValidationError, "Account email must not be empty.");
            }

            // An existing account is rejected only when the caller reports it exists in the hub
            // and it is already in the target entity.
            if (existInHub && AccountExistsInEntity(newAccount.Email, newAccount.EntityKey, multiDBContext))
            {
                return new Tuple<Status, string>(Status.ExistingAccount, string.Format("Account ({0}) already exists.", newAccount.Email));
            }

            if (string.IsNullOrWhiteSpace(newAccount.FirstName))
            {
                return new Tuple<Status, string>(Status.ValidationError, "Account First Name must not be empty.");
            }

            if (string.IsNullOrWhiteSpace(newAccount.LastName))
            {
                return new Tuple<Status, string>(Status.ValidationError, "Account Last Name must not be empty.");
            }

            //support language code
            if (string.IsNullOrWhiteSpace(newAccount.LanguageIsoCode) || newAccount.LanguageIsoCode.ToLower() != "fr")
            {
                newAccount.LanguageIsoCode = "en";
            }

            //Update the local copy on the entity's infra when not existing in the hub or when the app is running on the internal hub.
            //Here, the account.entityKey will be set only when running on free hub.
            if (existInHub == false || multiDBContext.GetIsRemoteInfra() == true)
            {
                newAccount.RoleNames = SplitRoleNames(newAccount.RoleName);

                Status status = Status.Succeeded;
                if (multiDBContext.GetIsRemoteInfra() == true && !string.IsNullOrWhiteSpace(newAccount.EntityKey))
                {
                    status = BTEntity.AddUser(newAccount, multiDBContext, false);
                    if(status!= Status.Succeeded)
                    {
                        return new Tuple<Status, string>(status, "An error occured while saving the account.");
                    }
                }

                status = Register(newAccount, newAccount.EntityKey, string.Empty, urlRedirect, null, multiDBContext);
                if (status != Status.Succeeded)
                {
                    return new Tuple<Status, string>(status, "An error occured while saving the account.");
                }
            }
            else if (!string.IsNullOrWhiteSpace(newAccount.EntityKey)) //but only if the entity has been provided
            {
                UserLogin user = BTUserLogin.FindByUserName(newAccount.Email, true, multiDBContext);
                if (user != null)
                {
                    // the account already exists, we just need to add it to the entity
                    Status status = BTEntity.AddUser(newAccount.EntityKey, SplitRoleNames(newAccount.RoleName), user, newAccount.ExternalUserValidationClassName, newAccount.AccessTypeCode);
                    if (status != Status.Succeeded)
                    {
                        return new Tuple<Status, string>(status, "An error occured while saving the account.");
                    }
                    
                    var entity = BTEntity.Get(newAccount.EntityKey, multiDBContext);
                    status = BTEntity.GrantAccess(entity, user, DataPermissionAccess.Create);
                    if (status != Status.Succeeded)
                    {
                        return new Tuple<Status, string>(status, "An error occured while saving the account.");
                    }

                    BTJobDef.ScheduleSendWelcomeEmail(user, entity, multiDBContext);
                }
                else
                {
                    return new Tuple<Status, string>(Status.UnknownUser, string.Format("Unable to find {0}", newAccount.Email));
                }
            }

            return new Tuple<Status, string>(Status.Succeeded, null);
        }

        /// <summary>
        /// Activates the juris mandat visitor user.
        /// </summary>
        /// <param name="entityContext">Entity context.</param>
        /// <param name="multiDBcontext">Organization context.</param>
        /// <param name="actorId">The actor id.</param>
        /// <returns>User login</returns>
        public static UserLogin ActivateJurisMandatVisitorUser(Context entityContext, Context multiDBcontext, int actorId)
        {
            UserLogin userLogin = null;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "AddJurisMandatVisitorUser"))
            {
                var p = Preconditions.Create();
                p.Requires(entityContext != null, "entityContext is not defined!");
                p.Requires(multiDBcontext != null, "context is not defined!");

                if (!p.CheckNoThrowException())
                {
                    mLog.Error("Invalid arguments!");
                    return null;
                }

                Status txStatus = entityContext.Storage.Transaction(() =>
                {
                    Status s = Status.Succeeded;
                    Role jurisMandatVisitorProfile = BTRole.GetBySystemId(RoleSystemId.InvitedUsers, entityContext);
                    if (jurisMandatVisitorProfile is null)
                    {
                        jurisMandatVisitorProfile = BTRole.CreateInvitedUsers(entityContext);
                        if (jurisMandatVisitorProfile is null)
                        {
                            return Status.UnknownError;
                        }
                    }

                    userLogin = GetOrCeateJurisMandatVisitorUser(jurisMandatVisitorProfile, entityContext, actorId);
                    if (userLogin == null)
                    {
                        return Status.UnknownError;
                    }
                    
                    
                    //If the user already exists in authentication
                    if (BTUserLogin.Exists(userLogin.UserName, multiDBcontext, false))
                    {
                        return ActivateHubUser(userLogin.UserName, entityContext, multiDBcontext);
                    }

                    //Create the user in auth
                    UserLogin newHubUser = new UserLogin(multiDBcontext);
                    newHubUser.UserName = userLogin.UserName;
                    newHubUser.UserCode = userLogin.UserName;
                    // The hub user is saved disabled first so that it has an Id for the role link,
                    // and is enabled only after the role is attached.
                    newHubUser.IsEnabled = false;
                    newHubUser.Password = NameGenerator.Generate("{dlu,10}", true);
                    newHubUser.SaveWithtoutLock();

                    // Add role to user
                    var profile = BTRole.GetBySystemId(RoleSystemId.RestrictedUsers, multiDBcontext);
                    BTRole.AddUser(profile, newHubUser.Id, multiDBcontext);

                    newHubUser.IsEnabled = true;
                    s = newHubUser.SaveWithtoutLock();
                    if (s != Status.Succeeded)
                    {
                        return s;
                    }

                    return BTEntity.GrantAccess(entityContext.GetEntityKey(), newHubUser.UserName, entityContext, multiDBcontext);
                    
                    
                }, false);

                if (txStatus != Status.Succeeded)
                {
                    mLog.Error("Unable to activate the visitor user!");
                    return null;
                }
            }

            return userLogin;
            
        }

        /// <summary>
        /// Deactivates the juris mandat visitor user.
        /// </summary>
        /// <param name="entityContext">Entity context.</param>
        /// <param name="multiDBContext">Organization context.</param>
        /// <returns>Status.</returns>
        public static Status DeactivateJurisMandatVisitorUser(Context entityContext, Context multiDBContext)
        {            
            // only one authentification user can login at once
            // if an user is already logged in, the user session is closed.
            Status s = Status.Succeeded;

            
            Role jurisMandatVisitorProfile = BTRole.GetBySystemId(RoleSystemId.InvitedUsers, entityContext);
            if (jurisMandatVisitorProfile is null)
            {
                return Status.NotFound;
            }

            var usersWithRole = BTUserLogin.GetByRole(jurisMandatVisitorProfile);
            UserLogin userLogin = usersWithRole == null || !usersWithRole.Any() ? null : usersWithRole.FirstOrDefault(x => x.IsEnabled && x.IsJMAnonymous);
            if(userLogin == null)
            {
                return Status.NotFound;
            }

            //we need to block user to prevent new Auth requests comming
            userLogin.IsEnabled = false;
            s = userLogin.Save();

            if (s != Status.Succeeded)
            {
                return s;
            }

            OBVATO.Core.DataObjects.UserSessionCollection collec = new OBVATO.Core.DataObjects.UserSessionCollection(entityContext);
            collec.Load(new Criterion(CoreLoginEntity.UserSession, UserSessionAttributes.UserLoginId, userLogin.Id));
            BTUserSession.DisconnectUsers(collec);

            //remove the entry from the hub
            UserLogin user = UserLogin.Load(userLogin.UserName, multiDBContext);
            if (user == null)
            {
                return Status.UnknownUser;
            }
            user.IsEnabled = false;
            s = user.Save();
            if (s != Status.Succeeded)
            {
                return s;
            }

            return s;
        }


        /// <summary>
        /// Changes the username of the specified user.
        /// </summary>
        /// <param name="currentUserName">Name of the current user.</param>
        /// <param name="newUserName">New name of the user.</param>
        /// <param name="entity">The entity.</param>
        /// <param name="message">Message.</param>
        /// <returns>Status.</returns>
        /// <remarks>This call will disable the current username and enable the new username.</remarks>
        public static Status ChangeEntityUsername(string currentUserName, string newUserName, Entity entity, out string message)
        {
            message = string.Empty;
            Status s = Status.Succeeded;
            try
            {
                Context ctx = BTEntity.CreateContext(entity, null, false);
                UserLogin userLogin = BTUserLogin.FindByUserName(currentUserName, false, ctx);
                if(userLogin == null)
                {
                    message = string.Format(CoreStrings.ErrorUnkownUsername, currentUserName);
                    return Status.UnknownUser;
                }

                // The rename is refused if any login, whether enabled or not, already has the new
                // name in this entity.
                UserLogin alreadyExits = BTUserLogin.FindByUserName(newUserName, true, ctx);
                if(alreadyExits != null)
                {
                    message = CoreStrings.UserLoginUserNameAlreadyUsed;
                    return Status.UserLoginUserNameAlreadyUsed;
                }

                userLogin.UserName = newUserName;

                //Add a reference to the old email to make the migration process easier (for email lookups for example)
                if(entity.EntityType == EntityType.JurisZone)
                {
                    userLogin.Aliases.Add(new UserAlias(ctx) { UserLoginId = userLogin.Id, UserName = currentUserName });
                }

                s = userLogin.Save();
                if (s != Status.Succeeded)
                {
                    message = CoreStringsHelper.GetStatusString(s);
                }

                // Change attempts are reset even when the save failed.
                BTUserLogin.ResetChangeAttempts(UserLoginChangeAction.Username, userLogin);
            }
            catch (Exception e)
            {
                message = e.Message;
                s = Status.UnknownError;
            }

            return s;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates a new account.
        /// </summary>
        /// <param name="registerInfo">The register information.</param>
        /// <param name="entityKey">The entity's key.</param>
        /// <param name="entityCreationRedirectUrl">The entity creation redirect URL.</param>
        /// <param name="multiDBcontext">The multi database context.</param>
        /// <param name="key">Activation key.</param>
        /// <returns></returns>
        private static Status CreateNew(AccountRegisterInfo registerInfo, string entityKey, string entityCreationRedirectUrl, Context multiDBcontext, out string key)
        {
            // The result is read after the transaction returns, so the activation key is only
            // handed out when DoCreateNew ran. The transaction rolls back when DoCreateNew reports
            // failure.
            Tuple<bool, string> result = null;
            Status s = multiDBcontext.Storage.Transaction(() =>
            {
                result = DoCreateNew(registerInfo, entityKey, entityCreationRedirectUrl, multiDBcontext);
                return result.Item1 ? Status.Succeeded : Status.UnknownError;
            }, false);

            key = result.Item2;
            return s;
        }

        private static Tuple<bool, string> DoCreateNew(AccountRegisterInfo registerInfo, string entityKey, string entityCreationRedirectUrl, Context multiDBcontext)
        {
            string actionKey = null;

            //Try to create the linked actor
            Actor actor = registerInfo.CreateActor(multiDBcontext);
            Status s = actor.Save();

            if (s != Status.Succeeded)
            {
                return new Tuple<bool, string>(false, null);
            }

            //Eventually, link to the entity
            Entity entity = null;
            if(!string.IsNullOrWhiteSpace(entityKey))
            {
                entity = BTEntity.Get(entityKey, multiDBcontext);
            }

            //Create the user
            UserLogin info = new UserLogin(multiDBcontext);

            info.ActorId = actor.Id;
            info.UserName = registerInfo.Email;
            info.PwdIsExpired = false;
            info.IsEnabled = false;

            //Save without the transaction, we dont want to lock & unlock here
            s = info.SaveWithtoutLock();

            if (s != Status.Succeeded)
            {
                return new Tuple<bool, string>(false, null);
            }

            //Set the temporary password
            if (!string.IsNullOrWhiteSpace(registerInfo.Password))
            {
                info.Password = registerInfo.Password;
                // A permanent password makes the account active at once with the restricted role.
                // A temporary password leaves it disabled, pending activation.
                if (!registerInfo.PasswordIsTemporary)
                {
                    info.IsEnabled = true;

                    // Add role to user
                    var profile = BTRole.GetBySystemId(RoleSystemId.RestrictedUsers, multiDBcontext);
                    BTRole.AddUser(profile, info.Id, multiDBcontext);
                }

                //Save without the transaction, we dont want to lock & unlock here
                s = info.SaveWithtoutLock();

                if (s != Status.Succeeded)
                {
                    return new Tuple<bool, string>(false, null);
                }
            }

            //Create a link if the user did not registered.
            if (!info.IsEnabled)
            {   //Set up action for activation if not yet set up
                // If the entity already has a partner id, the user is enabled straight away with a
                // random password instead of receiving an activation key. In that case the
                // returned key is null, so Register sends no activation email.
                if (entity == null || string.IsNullOrWhiteSpace(entity.PartnerEntityId))
                {
                    AccountActivationAction action = new AccountActivationAction();
                    action.UserId = info.Id;
                    action.EntityActivationConfigName = registerInfo.ActivationConfigName;
                    if (!string.IsNullOrWhiteSpace(entityCreationRedirectUrl))
                    {
                        action.EntityActivationURL = entityCreationRedirectUrl;
                    }

                    actionKey = BTAction.Add(action, multiDBcontext);
                    if (actionKey == null)
                    {
                        return new Tuple<bool, string>(false, null);
                    }
                }
                else //Activat it since the Entity is already activated
                {
                    info.IsEnabled = true;
                    info.Password = NameGenerator.Generate("{dlu,10}", true);

                    // Add role to user
                    var profile = BTRole.GetBySystemId(RoleSystemId.RestrictedUsers, multiDBcontext);
                    BTRole.AddUser(profile, info.Id, multiDBcontext);
                    s = info.SaveWithtoutLock();

                    if (s != Status.Succeeded)
                    {
                        return new Tuple<bool, string>(false, null);
                    }
                }
            }

            //Grant access to the entity
            if (!string.IsNullOrWhiteSpace(entityKey) )
            {
                // Users are only created inside the entity database for local infrastructure when
                // roles were given. Hub users are referenced only through the data permission
                // granted below.
                if (entity.AppEnvRef.InfraRef.IsRemoteInfra == false && registerInfo.RoleNames != null && registerInfo.RoleNames.Any())
                {
                    //For local infra, we create the user inside the database. For the hub, we leave it empty because the hub user
                    //IS the custer User. We reference it directly through the dataPermission
                    s = BTEntity.AddUser(entityKey, registerInfo.RoleNames, info, registerInfo.ExternalUserValidationClassName, registerInfo.AccessTypeCode, registerInfo.ExternalId);
                    if (s!= Status.Succeeded)
                    {
                        return new Tuple<bool, string>(false, null);
                    }
                }

                BTEntity.GrantAccess(entity, info, DataPermissionAccess.Create);
            }

            if (!string.IsNullOrWhiteSpace(registerInfo.PostRegisterActionKey))
            {
                // A post-register key that does not resolve to a ChangeOwnerAction fails the whole
                // creation and rolls back the transaction.
                if (!PostRegisterAction(info, registerInfo.PostRegisterActionKey, multiDBcontext))
                    return new Tuple<bool, string>(false, null);
            }

            return new Tuple<bool, string>(true, actionKey);

        }

        internal static string GetPostLoginKey(string userName)
        {
            return string.Format("{0}_post_login_action", userName.Trim().ToLower());
        }

        private static bool PostRegisterAction(UserLogin userLogin, string actionKey, Context context)
        {
            bool result = true;
            var action = BTAction.Get(actionKey, context);
            if (action is ChangeOwnerAction)
            {
                ChangeOwnerAction a = action.CastTo<ChangeOwnerAction>();
                result = BTEntity.ChangeOwner(a.EntityKey, userLogin.UserName, context) == Status.Succeeded;
            }
            else return false;

            return result;
        }

        public static Status DoRegister(AccountRegisterInfo registerInfo, string entityKey, string entityName, string redirectUrl, string entityCreationRedirectUrl, Context multiDBcontext, bool dontSendWelcome)
        {
            Status s = Status.Succeeded;
            using (var mLog = LoggerHelper.CreateMethodLogger(Log, "DoRegister"))
            {
                try
                {
                    //When account exists, then we simply add roles to the User of user and enables.
                    if (BTUserLogin.Exists(registerInfo.Email, multiDBcontext, true))
                    {
                        //Grant permission to the entity
                        UserLogin user = BTUserLogin.FindByUserName(registerInfo.Email, true, multiDBcontext);
                        Entity entity = BTEntity.Get(entityKey, multiDBcontext);
                        s = BTEntity.GrantAccess(entity, user, DataPermissionAccess.Create);

                        if(s == Status.Succeeded && !dontSendWelcome)
                        {
                            BTJobDef.ScheduleSendWelcomeEmail(registerInfo, entity, multiDBcontext);
                        }

                    }
                    else
                    {
                        //Perform the account creation
                        string key = null;
                        s = CreateNew(registerInfo, entityKey, entityCreationRedirectUrl, multiDBcontext, out key);

                        //If the status is ok and we have a key (activation key), we sent an activation email.
                        if (s == Status.Succeeded && !string.IsNullOrWhiteSpace(key))
                        {
                            if(string.IsNullOrWhiteSpace(entityName))
                            {
                                // When no display name is passed, it falls back to the entity's
                                // name, or to an empty string when there is no entity key.
                                entityName = !string.IsNullOrWhiteSpace(entityKey)? BTEntity.Get(entityKey, multiDBcontext).Name: string.Empty;
                            }
                            
                            var emailTemplate = multiDBcontext.GetMultiEntitiesConfig().GetEmailTemplate(EmailTemplateEnum.AccountActivationTemplate, entityKey);
                            var templateFolderPath = BTJobDef.GetTemplateFolderPath(EmailTemplateEnum.AccountActivationTemplate, entityKey, multiDBcontext);
                            s = BTJobDef.ScheduleSendActivationEmail(registerInfo, redirectUrl.Replace(c_GenericField, key),
                                entityName, emailTemplate, multiDBcontext, templateFolderPath);
                        }

                    }

                }
                catch(Exception e)
                {
                    mLog.Error("An unkonwn error occured: {0}", e.Message);
                    s = Status.UnknownError;
                }
            }

            return s;
        }

        /// <summary>
        /// Tries to resend an account activation email since the current is still not activated.
        /// </summary>
        /// <param name="userLogin">The user login.</param>
        /// <param name="resetPasswordUrl">The reset password URL to use for the email.</param>
        /// <returns>Status code</returns>
        public static Status TryResendActivationEmail(UserLogin userLogin, string resetPasswordUrl)
        {
            // Pending actions are found by a substring of their serialised JSON value, for example
            // "UserId":42. Only deleted items are excluded, and the first AccountActivationAction
            // found for this user is reused together with its existing key.
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(BaseEntity.KeyValue, KeyValueAttributes.Value, string.Format("\"UserId\":{0}", userLogin.Id), Criterion.Operators.Contains), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(BaseEntity.KeyValue, TrackingAttributes.IsDeleted, false), Criteria.LogicalOperartors.And);
            var actions = BTKeyValueStore.Find(criteria, userLogin.Context);

            if (actions == null || actions.Count() == 0)
            {
                return Status.AccountKeyNotFound;
            }

            AccountActivationAction action = null;
            string actionKey = null;
            foreach (KeyValueStoreItem item in actions)
            {
                BaseAction baseAction = BTAction.Deserialize(item.Value);
                if (baseAction == null)
                {
                    continue;
                }

                if (baseAction is AccountActivationAction && baseAction.CastTo<AccountActivationAction>().UserId == userLogin.Id)
                {
                    action = baseAction.CastTo<AccountActivationAction>();
                    actionKey = item.Key;
                    break;
                }
            }

            if (action == null)
            {
                return Status.AccountKeyNotFound;
            }

            //Create the account register to use in the template.
            AccountRegisterInfo registerInfo = AccountRegisterInfo.Create(userLogin.UserName, null, userLogin.Actor);
            var templateFolderPath = BTJobDef.GetTemplateFolderPath(EmailTemplateEnum.AccountActivationTemplate, null, userLogin.Context);
            return BTJobDef.ScheduleSendActivationEmail(registerInfo, resetPasswordUrl.Replace(c_GenericField, actionKey),
                string.Empty, userLogin.Context.GetMultiEntitiesConfig().GetEmailTemplate(EmailTemplateEnum.AccountActivationTemplate, null),
                userLogin.Context, templateFolderPath);
        }

        /// <summary>
        /// Tries to resend a create account email since the current is still not activated.
        /// </summary>
        /// <param name="email">The email to use in the email.<see cref="CreateAccountAction"/>.</param>
        /// <param name="resetPasswordUrl">The reset password URL to use for the email.</param>
        /// <param name="multiDBContext">The multi database context.</param>
        /// <returns>Status code</returns>
        private static Status TryResendCreateAccountEmail(string email, string resetPasswordUrl, Context multiDBContext)
        {
            Criteria criteria = new Criteria();
            // This matches the serialised Email field exactly as given, and the first
            // CreateAccountAction found is resent with its existing key.
            criteria.Add(new Criterion(BaseEntity.KeyValue, KeyValueAttributes.Value, string.Format("\"Email\":\"{0}\"", email), Criterion.Operators.Contains), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(BaseEntity.KeyValue, TrackingAttributes.IsDeleted, false), Criteria.LogicalOperartors.And);
            var actions = BTKeyValueStore.Find(criteria, multiDBContext);

            if (actions == null || actions.Count() == 0)
            {
                return Status.AccountKeyNotFound;
            }

            CreateAccountAction action = null;
            string actionKey = null;
            foreach (KeyValueStoreItem item in actions)
            {
                BaseAction baseAction = BTAction.Deserialize(item.Value);
                if (baseAction == null)
                {
                    continue;
                }

                if (baseAction is CreateAccountAction)
                {
                    action = baseAction.CastTo<CreateAccountAction>();
                    actionKey = item.Key;
                    break;
                }
            }

            if (action == null)
            {
                return Status.AccountKeyNotFound;
            }

            // The invitation reuses the reset URL, and the found key fills the {RESET_PWD_KEY}
            // placeholder.
            return BTJobDef.ScheduleSendCreateAccountEmail(action.Email, resetPasswordUrl.Replace(c_ResetKeyField, actionKey),
                multiDBContext.Culture.TwoLetterISOLanguageName, multiDBContext);
        }

        /// <summary>
        /// Schedule the email that will inform the user that he doesn't have an account.
        /// </summary>
        /// <param name="email">The email to use to find the user.</param>
        /// <param name="resetPasswordUrl">The url to use for account creation if needed.</param>
        /// <param name="multiDBContext">The multi database context.</param>
        /// <returns></returns>
        private static Status SendNoAccountEmail(string email, string resetPasswordUrl, Context multiDBContext)
        {
            return BTJobDef.ScheduleSendNoAccountEmail(email,
                multiDBContext.Culture.TwoLetterISOLanguageName, multiDBContext);
        }

        /// <summary>
        /// Changes the username of the specified user.
        /// </summary>
        /// <param name="currentUserName">Name of the current user.</param>
        /// <param name="newUserName">New name of the user.</param>
        /// <param name="multiDBcontext">The multi database context.</param>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="userLoginErrorMsg">The user login error MSG.</param>
        /// <param name="jobDefId">The job definition identifier.</param>
        /// <returns>The status.</returns>
        public static Status ChangeUserName(string currentUserName, string newUserName, Context multiDBcontext, string entityKey, out string userLoginErrorMsg, out int? jobDefId)
        {
            jobDefId = null; userLoginErrorMsg = string.Empty;

            // Uniqueness of the new name is checked only for a global change, that is when
            // entityKey is null. An empty-string key skips this check but still takes the global
            // branch below.
            if (entityKey == null && !BTUserLogin.CanChangeUserName(currentUserName, newUserName, multiDBcontext))
            {
                userLoginErrorMsg = CoreStrings.UserLoginUserNameAlreadyUsed;
                return Status.UserLoginUserNameAlreadyUsed;
            }

            Status s = Status.Succeeded;
            //In the case of the web client, we only use auth server to store user's credentials.
            //Here, we just update o new one
            if (string.IsNullOrEmpty(entityKey))
            {
                UserLogin userToSave = BTUserLogin.FindByUserName(currentUserName, false, multiDBcontext);
                userToSave.UserName = newUserName;

                s = userToSave.Save();
                if (s != Status.Succeeded)
                {
                    userLoginErrorMsg = string.Join(Environment.NewLine, userToSave.ValidationManager.GetErrorMessages());
                    return s;
                }

                return BTJobDef.ScheduleChangeUserNameJob(currentUserName, newUserName, multiDBcontext, out jobDefId);
            }
            

            //For client-server, we need to use a different strategy :
            //For the hub, create a new Actor, Useraccount, link it to the same client data and set the old Useraccount to invalid
            //This way, the hub can schedule its on infra update, remove the old logins and links for the client and update the claims tokens
            s = ChangeHUBUsername(currentUserName, newUserName, entityKey, multiDBcontext, out userLoginErrorMsg);
            if(s != Status.Succeeded)
            {
                return s;
            }

            //triggers a job on hub
            s = CallChangeEntityUsername(currentUserName, newUserName, entityKey, multiDBcontext, out userLoginErrorMsg);
            // If the remote server rejects the change, the hub rename is reversed by calling the
            // same method with the names swapped. The error from that reversal is discarded, and
            // the caller still receives the remote failure.
            if (s != Status.Succeeded)
            {
                string tempErr = string.Empty;
                ChangeHUBUsername(newUserName, currentUserName, entityKey, multiDBcontext, out tempErr);
            }

            return s;
        }

        /// <summary>
        /// Splits the role names.
        /// </summary>
        /// <param name="roleNames">The role names.</param>
        /// <returns></returns>
        private static string[] SplitRoleNames(string roleNames)
        {
            if (string.IsNullOrWhiteSpace(roleNames))
            {
                return null;
            }

            // Splits on every ';' not preceded by a backslash, and a backslash directly before a
            // ';' is dropped so the ';' stays in the name. For example "a;b\;c" gives ["a",
            // "b;c"], and "a;" gives ["a"]. A ';' at index 0 is never a delimiter and stays in the
            // first name. Null, empty or whitespace input returns null rather than an empty array.
            List<string> names = new List<string>();
            StringBuilder currentToken = new StringBuilder();
            for (int i = 0; i < roleNames.Length; ++i)
            {
                //check for delimiter
                if (i == roleNames.Length - 1 || //last char, all the remaing char are part of the last name
                    (i > 0 && roleNames[i] == ';' && roleNames[i - 1] != '\\')) //check for unescaped ;
                {
                    //add the current token
                    if (roleNames[i] != ';' || roleNames[i - 1] == '\\')
                    {
                        currentToken.Append(roleNames[i]);
                    }

                    names.Add(currentToken.ToString());
                    currentToken.Clear();
                    continue;
                }

                //skip escape character, but only if followed by an separator.
                if (roleNames[i] == '\\' && roleNames[i + 1] == ';')
                {
                    continue;
                }

                currentToken.Append(roleNames[i]);
            }

            return names.ToArray();
        }

        /// <summary>
        /// Check if an account already exists in the entity referenced by the context.
        /// </summary>
        /// <param name="accountUsername">The account username.</param>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="context">The context.</param>
        /// <returns>
        /// True if the account exists, otherwise false.
        /// </returns>
        private static bool AccountExistsInEntity(string accountUsername, string entityKey, Context context)
        {
            Context entityContext = BTEntity.CreateContext(entityKey, context);
            if (entityContext is null)
            {
                return false;
            }

            return BTUserLogin.Exists(accountUsername, entityContext);
        }

        /// <summary>
        /// Gets (or creates) the juris mandat visitor user.
        /// </summary>
        /// <param name="jurisMandatVisitorProfile">The jurisMandat visitor profile.</param>
        /// <param name="context">The context.</param>
        /// <param name="actorId">The actor Id for the user</param>
        private static UserLogin GetOrCeateJurisMandatVisitorUser(Role jurisMandatVisitorProfile, Context context, int actorId)
        {
            var usersWithRole = BTUserLogin.GetByRole(jurisMandatVisitorProfile);
            // A single anonymous visitor login is reused across sessions, and it is re-pointed at
            // the current actor each time.
            UserLogin userLogin = usersWithRole == null || !usersWithRole.Any()? null : usersWithRole.FirstOrDefault(x => x.IsJMAnonymous);
            if (userLogin != null)
            {
                userLogin.IsEnabled = true;

                //The actor might changed (when song successives sessions)
                userLogin.ActorId = actorId;

                userLogin.Save();

                return userLogin;
            }

            //we need a new user
            string userName = NameGenerator.Generate("{dl,32}", true);
            userLogin = new UserLogin(context);
            userLogin.UserName = userName;
            userLogin.UserCode = userName;
            userLogin.ActorId = actorId;
            userLogin.IsEnabled = false;
            userLogin.Password = NameGenerator.Generate("{dlu,10}", true);
            userLogin.AccessTypeCode = "JMANONYMOUS";

            userLogin.SaveWithtoutLock();

            // Add role to user
            BTRole.AddUser(jurisMandatVisitorProfile, userLogin.Id, context);

            // Save
            var r = userLogin.SaveWithtoutLock();
            if (r != Status.Succeeded)
            {
                return null;
            }

            //enabled the account
            userLogin.IsEnabled = true;
            userLogin.SaveWithtoutLock();

            return userLogin;
        }

        /// <summary>
        /// Activates an existing user in auth and grants him access to the juris mandat entity
        /// </summary>
        /// <param name="userName">Name of an existing user.</param>
        /// <param name="entityContext">Entity context.</param>
        /// <param name="multiDBcontext">Organization context.</param>
        /// <returns>Status code.</returns>
        private static Status ActivateHubUser(string userName, Context entityContext, Context multiDBcontext)
        {
            UserLogin user = UserLogin.Load(userName, multiDBcontext);
            if (user == null)
            {
                return Status.UnknownError;
            }
            user.IsEnabled = true;
            Status s = user.Save();
            if (s != Status.Succeeded)
            {
                return s;
            }

            return BTEntity.GrantAccess(entityContext.GetEntityKey(), userName, entityContext, multiDBcontext);
        }


        /// <summary>
        /// Changes the  authentication server username of the specified user.
        /// </summary>
        /// <param name="currentUserName">Name of the current user.</param>
        /// <param name="newUserName">New name of the user.</param>
        /// <param name="entitKey">The entit key.</param>
        /// <param name="multiDBcontext">The multi database context.</param>
        /// <param name="message">Message.</param>
        /// <returns>Status.</returns>
        public static Status ChangeHUBUsername(string currentUserName, string newUserName, string entitKey, Context multiDBcontext, out string message)
        {
            message = string.Empty;
            Status s = Status.Succeeded;
            try
            {

                // A missing entity reports UnknownUser and jumps to EndMethod, which fills the
                // message from the status.
                Entity entity = BTEntity.GetEntity(entitKey, multiDBcontext);
                if(entity == null)
                {
                    s = Status.UnknownUser;
                    goto EndMethod;
                }

                UserLogin userLogin = BTUserLogin.FindByUserName(currentUserName, false, multiDBcontext);
                if (userLogin == null)
                {
                    message = string.Format(CoreStrings.ErrorUnkownUsername, currentUserName);
                    return Status.UnknownUser;
                }

                UserLogin newUserLogin = BTUserLogin.FindByUserName(newUserName, false, multiDBcontext);

                //get grants
                DataPermissionCollection permissions = new DataPermissionCollection(multiDBcontext);
                var primCrit = new Criteria();
                primCrit.Add(new Criterion(CoreLoginEntity.DataPermission, DataPermissionAttributes.UserLoginId, userLogin.Id, Criterion.Operators.Is), Criteria.LogicalOperartors.And);
                primCrit.Add(new Criterion(CoreLoginEntity.DataPermission, DataPermissionAttributes.ObjectClassId, entity.ClassId, Criterion.Operators.Is), Criteria.LogicalOperartors.And);
                primCrit.Add(new Criterion(CoreLoginEntity.DataPermission, DataPermissionAttributes.ObjectId, entity.Id, Criterion.Operators.IsNot), Criteria.LogicalOperartors.And);
                s = permissions.Load(primCrit);
                if (s != Status.Succeeded)
                {
                    goto EndMethod;
                }

                // Only grants on other entities of the same class are loaded, because the current
                // entity is excluded with IsNot. An empty result means no other entity depends on
                // this login, so it can be renamed in place. Otherwise a separate login is created
                // or reused so that the other entities keep the old name.
                if (permissions.Count == 0)
                {
                    //case of page security entry
                    if (newUserLogin == null)
                    {
                        userLogin.UserName = newUserName;
                        s = userLogin.Save();
                    }
                    else
                    {
                        if (!newUserLogin.IsEnabled)
                        {
                            newUserLogin.IsEnabled = true;
                            s = newUserLogin.Save();
                            if (s != Status.Succeeded)
                            {
                                goto EndMethod;
                            }
                        }

                        //grant the new user and remove the old
                        s = BTEntity.GrantAccess(entity, newUserLogin, DataPermissionAccess.Create);
                        if (s != Status.Succeeded)
                        {
                            goto EndMethod;
                        }

                        s = BTEntity.RevokeAccess(entity, userLogin);
                        if (s != Status.Succeeded)
                        {
                            goto EndMethod;
                        }

                        //disable the old
                        userLogin.IsEnabled = false;

                        s = userLogin.Save();
                    }
                }
                else
                {
                    //create the new user and locks
                    if (newUserLogin == null)
                    {
                        // The new actor copies the old one and adds the new user name as an office
                        // email of the matching physical or moral type. The copy must be saved
                        // before the login can reference it.
                        Actor newUserActor = userLogin.Actor.Type == ActorType.Physical? new PhysicalActor(multiDBcontext).CastTo<Actor>() : new MoralActor(multiDBcontext).CastTo<Actor>();
                        newUserActor.CopyFrom(userLogin.Actor);
                        var type = newUserActor.Type == ActorType.Physical ? LocalizableStringManager.Instance.GetLocalizableString("physical_email_type", PhysicalActorEmailSystemIds.Office, newUserActor.Context) :
                            LocalizableStringManager.Instance.GetLocalizableString("moral_email_type", MoralActorEmailSystemIds.Office, newUserActor.Context);
                        newUserActor.Emails.Add(new Email(newUserActor, multiDBcontext) { Address = newUserName, Type = type });
                        s = newUserActor.Save();
                        if (s != Status.Succeeded)
                        {
                            goto EndMethod;
                        }

                        newUserLogin = new UserLogin(multiDBcontext);
                        newUserLogin.Actor = newUserActor;
                        newUserLogin.UserName = newUserName;
                        s = newUserLogin.Save();
                        if (s != Status.Succeeded)
                        {
                            goto EndMethod;
                        }

                        //Update to exiting juris mandta role.
                        var profile = BTRole.GetBySystemId(RoleSystemId.RestrictedUsers, multiDBcontext);
                        BTRole.AddUser(profile, newUserLogin.Id, multiDBcontext);
                        newUserLogin.RoleLinks.Refresh();

                        newUserLogin.IsEnabled = true;
                        // The encrypted password is copied across, so the new user name signs in
                        // with the same password as the old one. No plain-text password is ever
                        // needed here.
                        newUserLogin.EncryptedPassword = userLogin.EncryptedPassword;

                        s = newUserLogin.Save();
                        if (s != Status.Succeeded)
                        {
                            goto EndMethod;
                        }

                        // Access is granted before it is revoked, so the user is never left with
                        // no access to the entity if the revoke fails.
                        s = BTEntity.GrantAccess(entity, newUserLogin, DataPermissionAccess.Create);
                        if (s != Status.Succeeded)
                        {
                            goto EndMethod;
                        }

                        s = BTEntity.RevokeAccess(entity, userLogin);
                        if (s != Status.Succeeded)
                        {
                            goto EndMethod;
                        }
                    }
                    else
                    {
                        //if disabled re-enable
                        if (!newUserLogin.IsEnabled)
                        {
                            newUserLogin.IsEnabled = true;

                            s = newUserLogin.Save();
                            if (s != Status.Succeeded)
                            {
                                goto EndMethod;
                            }
                        }

                        //grant the new user and remove the old
                        s = BTEntity.GrantAccess(entity, newUserLogin, DataPermissionAccess.Create);
                        if (s != Status.Succeeded)
                        {
                            goto EndMethod;
                        }

                        s = BTEntity.RevokeAccess(entity, userLogin);
                        if (s != Status.Succeeded)
                        {
                            goto EndMethod;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error(e);
                s = Status.UnknownError;
            }

            // Every failing path that jumps here gets a message derived from its status. The early
            // return for an unknown current user sets its own message and skips this block.
            EndMethod:
            if (s != Status.Succeeded)
            {
                message = CoreStringsHelper.GetStatusString(s);
            }

            return s;
        }

        /// <summary>
        /// Calls the  remote server to make him change the username of the specified user.
        /// </summary>
        /// <param name="currentUserName">Name of the current user.</param>
        /// <param name="newUserName">New name of the user.</param>
        /// <param name="entitKey">The entit key.</param>
        /// <param name="multiDBcontext">The multi database context.</param>
        /// <param name="message">Message.</param>
        /// <returns></returns>
        public static Status CallChangeEntityUsername(string currentUserName, string newUserName, string entitKey, Context multiDBcontext, out string message)
        {
            //Pass the message to the client for it to update its own db user.
            message = string.Empty;
            Status s = Status.Succeeded;
            // A null client, meaning an unknown entity or a construction failure, is reported as
            // UnknownError before any request is made.
            using (var client = GetWebAPIClient(entitKey, multiDBcontext))
            {
                if (client == null)
                {
                    message = CoreStringsHelper.GetStatusString(Status.UnknownError);
                    return Status.UnknownError;
                }

                try
                {
                    ChangeUserNameForm form = new ChangeUserNameForm
                    {
                        CurrentUserName = currentUserName,
                        NewUserName = newUserName,
                        EntityKey = entitKey,
                        ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey()
                    };

                    Request req = new JsonRequest("api/login/change-entity-username", JsonConvert.SerializeObject(form));
                    var response = client.Post(req, false);
                    if (!response.OK)
                    {
                        message = CoreStringsHelper.GetStatusString(Status.UnknownError);
                        return Status.UnknownError;
                    }
                }
                catch (ApiException aEx)
                {
                    // The error message is taken from the API's JSON error body when one is
                    // present. Otherwise the message stays empty.
                    if (!string.IsNullOrWhiteSpace(aEx.Response.Body))
                    {
                        var error = JsonConvert.DeserializeObject<ErrorViewModel>(aEx.Response.Body);
                        message = error.GetErrorMsg();
                    }

                    s = Status.UnknownError;
                }
                catch (Exception e)
                {
                    message = e.Message;
                    s = Status.UnknownError;
                }
            }

            return s;
        }

        /// <summary>
        /// Gets the web API client.
        /// </summary>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="multiDBContext">The multi database context.</param>
        /// <param name="languageCode">The culture code.</param>
        /// <returns>The client.</returns>
        private static WebAPIClient GetWebAPIClient(string entityKey, Context multiDBContext, string languageCode = null)
        {
            Entity e = BTEntity.GetEntity(entityKey, multiDBContext);
            if (e == null)
            {
                return null;
            }

            WebAPIClient client = null;
            try
            {
                client = new WebAPIClient(e.AppEnvRef.GetApiUrl());
                if (!string.IsNullOrWhiteSpace(languageCode))
                {
                    client.LanguageCode = languageCode;
                }
            }
            catch (Exception aex)
            {
                // Construction errors are logged and turned into a null client, so callers only
                // need a null check.
                client = null;
                Log.Error(aex);
            }

            return client;
        }

        #endregion

        #region Private fields

        private static Logger m_logger;

        #endregion

        #region Private Properties

        /// <summary>
        /// Gets the Logger
        /// </summary>
        /// <returns></returns>
        private static Logger Log
        {
            get
            {
                // Created lazily on first use and then cached in m_logger.
                if (m_logger == null) m_logger = Logger.GetLogger("BTAccount");
                return m_logger;
            }
        }

        #endregion
    }
}
