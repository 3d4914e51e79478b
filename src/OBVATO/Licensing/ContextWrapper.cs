/*
 * Exposes static entry points, exported for native callers with the cdecl convention and ANSI
 * string marshalling, that set up and query a user session. InitializeTokenContext has to run
 * first: it finds an open session by token in the login database, opens that session's own
 * database context and installs it as the process-wide current context in the Contexts singleton.
 * SetContextLanguage and SetCurrentMatter later read that shared context. The user-management
 * exports hand their work to BTLicensing and log their arguments and result, with the session
 * token masked as "***". A static constructor routes unhandled exceptions to an error box.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Licensing
{
    public static class ContextWrapper
    {
        /// <summary>
        /// The static constructor runs before any member of the class is first used, so the handler
        /// is attached before any export body executes.
        /// </summary>
        static ContextWrapper()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// Shows the exception's message and stack trace in an error box, then throws the same
        /// object again so the runtime's own unhandled-exception handling still proceeds.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var ex = e.ExceptionObject as Exception;
            string msg = ex.Message;
            msg += Environment.NewLine + Environment.NewLine + ex.StackTrace;
            JCMsgBox.ShowError(msg);
            throw (Exception)e.ExceptionObject;
        }

        /// <summary>
        /// Returns the user code of the open session that owns the token. It returns an empty
        /// string when the login context can't be created or no open session matches. WPF setup and
        /// help wiring happen in either case.
        /// </summary>
        [ExportDll("InitializeTokenContext", CallingConvention = CallingConvention.Cdecl)]
        public static string InitializeTokenContext([MarshalAs(UnmanagedType.LPStr)]string configFile, [MarshalAs(UnmanagedType.LPStr)]string token)
        {
            string userCode = "";
            // This first context targets the login schema through a JCLoginDb factory. It serves
            // the session lookup, the actor lookup, licensing module creation and the permission
            // check below.
            Context loginContext = ContextHelper.CreateContext(configFile,
                (x) => { return new JCLoginDb(x, true); }, null, false,
                "CoreLoginSchema_1_1");
            if (loginContext != null)
            {
                var userSession = new UserSession(loginContext);
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(CoreLoginEntity.UserSession, UserSessionAttributes.Token, token));
                // Both criteria must match, so a session whose Closed flag is set is not found
                // even when its token matches.
                criteria.Add(new Criterion(CoreLoginEntity.UserSession, UserSessionAttributes.Closed, false));
                if (userSession.Load(criteria) == Status.NoError)
                {
                    string databaseName = userSession.DbName;
                    BTLicensing.RegisterSession(userSession, true);
                    // The working context opens the database named by the session, using a JCDb
                    // factory instead of the login one.
                    Context context = ContextHelper.CreateContext(configFile, databaseName,
                        (x) => { return new JCDb(x, true); }, null, false);

                    // The new context must be current before SetContextLanguage runs below,
                    // because that method writes the culture to whatever context is current at
                    // that moment.
                    Singleton<Contexts>.Instance.CurrentContext = context;
                    userCode = userSession.UserCode;

                    context.CurrentUserCode = userSession.UserCode;

                    var login = new UserLogin(context);

                    criteria = new Criteria();
                    criteria.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.UserCode, userCode));

                    // If no login row matches the user code, CurrentLoginId stays unset and the
                    // language is left alone. The licensing module and the permission flag are
                    // still set.
                    if (login.Load(criteria) == Status.NoError)
                    {
                        context.CurrentLoginId = login.Id;
                        // An ActorId of 0 skips the actor lookup, so the language is only changed
                        // when an actor id is present.
                        if (login.ActorId != 0)
                        {
                            Actor updateActor = Singleton<ActorCreator>.Instance.Create(login.ActorId, loginContext);
                            if (updateActor != null)
                                SetContextLanguage(updateActor.Language.Code);
                        }
                    }
                    // The module is attached to the context only when creation returns a non-null
                    // module.
                    LicensingModule module = LicensingModule.CreateLicensingModule(context, loginContext);
                    if (module != null)
                        LicensingModule.SetLicensingModule(context, module);

                    // Stores the permission check result, evaluated against the login context,
                    // under the "AllowBusinnessConnect" key of the current context.
                    Singleton<Contexts>.Instance.CurrentContext["AllowBusinnessConnect"] = Singleton<PermissionManager>.Instance.HasAccess(-911, 1, loginContext);

                    Singleton<CountryCollection>.Instance.Load();
                }
            }

            IntializeWPF();

            // Routes core help requests to JEHelpManager, so help pages are resolved through
            // BTLicensing's help URL.
            CoreHelpManager.ExecuteHelp = (page,  context) => { JEHelpManager.StaticExecuteHelp(page, context); };

            // The token argument is replaced by "***", so it never reaches the log.
            Log.Info("InitializeTokenContext({0}, {1}) => {2}", configFile, "***", userCode);
            return userCode;
        }

        [ExportDll("InitializeOmnisEventHandler", CallingConvention = CallingConvention.Cdecl)]
        public static void InitializeOmnisEventHandler(IntPtr OmnisEventHandler)
        {
            using (Log.CreateMethodLogger("InitializeOmnisEventHandler"))
            {
                try
                {
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
            Log.Info("InitializeOmnisEventHandler()");
        }

        [ExportDll("ReleaseTokenContext", CallingConvention = CallingConvention.Cdecl)]
        public static void ReleaseTokenContext([MarshalAs(UnmanagedType.LPStr)]string token)
        {
            // Logged before the logout call, so the entry is written even if LogoutSession throws.
            Log.Info("ReleaseTokenContext({0})", "***");

            BTLicensing.LogoutSession(token);
        }

        [ExportDll("ChangeDatabase", CallingConvention = CallingConvention.Cdecl)]
        public static bool ChangeDatabase()
        {
            bool result = UI.LicensingUIHelper.ChangeDatabase();
            Log.Info("ChangeDatabase() => {0}", result);
            return result;
        }

        [ExportDll("ChangePassword", CallingConvention = CallingConvention.Cdecl)]
        public static void ChangePassword([MarshalAs(UnmanagedType.LPStr)]string userCode)
        {
            Log.Info("ChangePassword({0})", userCode);
            // A null or empty user code changes the caller's own password. Any other value changes
            // that named user's password.
            if (string.IsNullOrEmpty(userCode))
                UI.LicensingUIHelper.ChangeMyPassword();
            else
                UI.LicensingUIHelper.ChangeUserPassword(userCode);
        }

        [ExportDll("UpdateUser", CallingConvention = CallingConvention.Cdecl)]
        public static string UpdateUser([MarshalAs(UnmanagedType.LPStr)]string userCode, [MarshalAs(UnmanagedType.I4)]int canLogin, [MarshalAs(UnmanagedType.LPStr)]string newName)
        {
            // The native side passes the flag as an int, and any nonzero value counts as true. For
            // example, 2 maps to true and 0 maps to false.
            string result = BTLicensing.UpdateUser(userCode, (canLogin != 0), newName);
            Log.Info("UpdateUser({0}, {1}, {2}) => {3}", userCode, canLogin, newName, result);
            return result;
        }

        [ExportDll("GetUserName", CallingConvention = CallingConvention.Cdecl)]
        public static string GetUserName([MarshalAs(UnmanagedType.LPStr)]string userCode)
        {
            // Stays empty when no login exists for the user code.
            string result = "";
            UserLogin login = BTLicensing.GetLogin(userCode);
            if (login != null)
                result = login.UserName;
            Log.Info("GetUserName({0}) => {1}", userCode, result);
            return result;
        }

        [ExportDll("GetUserCanLogin", CallingConvention = CallingConvention.Cdecl)]
        public static bool GetUserCanLogin([MarshalAs(UnmanagedType.LPStr)] string userCode)
        {
            // An unknown user code reads as false, the same as a disabled login.
            bool result = false;
            UserLogin login = BTLicensing.GetLogin(userCode);
            if (login != null)
            {
                result = login.IsEnabled;
            }
            Log.Info("GetUserCanLogin({0}) => {1}", userCode, result);
            return result;
        }

        [ExportDll("DeleteUser", CallingConvention = CallingConvention.Cdecl)]
        public static string DeleteUser([MarshalAs(UnmanagedType.LPStr)]string userCode)
        {
            string result = BTLicensing.DeleteUser(userCode);
            Log.Info("DeleteUser({0}) => {1}", userCode, result);
            return result;
        }

        [ExportDll("SetContextLanguage", CallingConvention = CallingConvention.Cdecl)]
        public static void SetContextLanguage([MarshalAs(UnmanagedType.LPStr)] string languageCode)
        {
            Log.Info("SetContextLanguage({0})", languageCode);
            // Builds the culture from the current context plus the language code and stores it on
            // that same context.
            Singleton<Contexts>.Instance.CurrentContext.Culture = ContextCultureInfoHelper.CreateCulture(Singleton<Contexts>.Instance.CurrentContext, languageCode);
        }

        [ExportDll("SetCurrentMatter", CallingConvention = CallingConvention.Cdecl)]
        public static void SetCurrentMatter([MarshalAs(UnmanagedType.LPStr)] string matter)
        {
            Log.Info("SetCurrentMatter({0})", matter);
            // Nothing happens when no context has been made current yet.
            if (Singleton<Contexts>.Instance.CurrentContext != null)
            {
                if (string.IsNullOrEmpty(matter))
                {
                    Singleton<Contexts>.Instance.CurrentContext["CurrentMatter"] = null;
                }
                else
                {
                    Matter matterObject = new Matter();
                    Criterion criterion = new Criterion(MatterEntity.Matter, MatterAttributes.MatterCode, matter);
                    // A failed lookup clears the stored matter, so a matter set by an earlier call
                    // doesn't linger.
                    if ( matterObject.Load(criterion) == Status.NoError )
                        Singleton<Contexts>.Instance.CurrentContext["CurrentMatter"] = matterObject;
                    else
                        Singleton<Contexts>.Instance.CurrentContext["CurrentMatter"] = null;
                }
            }
        }

        /// <summary>
        /// A new FrameworkElement takes the calling thread's Dispatcher. Storing that Dispatcher in
        /// JCUIDispatcher gives UI code a handle to this thread.
        /// </summary>
        private static void IntializeWPF()
        {
            FrameworkElement applicationHostForControlsUsingResources = new FrameworkElement();
            Singleton<JCUIDispatcher>.Instance.Current = applicationHostForControlsUsingResources.Dispatcher;
        }

        private static OBVATO.Utilities.Logging.Logger m_logger;
        /// <summary>
        /// Created on first access under a fixed name and reused afterwards.
        /// </summary>
        private static OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("OBVATO.Licensing.ContextWrapper");
                return m_logger;
            }
        }
    }
}
