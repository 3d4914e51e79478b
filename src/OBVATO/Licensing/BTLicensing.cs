using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Licensing.DataObjects;
using OBVATO.Core.Utils;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using Module = OBVATO.Core.DataObjects.Module;

namespace OBVATO.Licensing
{
    /// <summary>
    /// Licensing business tools: the user sessions that take a licence seat, the logins they
    /// belong to, the last login of this computer, help tokens and timetable template libraries.
    /// A session is allowed only while the users connected stay under the number of users the
    /// licence grants (LicensingModule.GetLicensedUsers).
    /// </summary>
    public static class BTLicensing
    {
        /// <summary>
        /// The sessions registered by this process, by token, with their keep-alive timers.
        /// </summary>
        private static readonly ConcurrentDictionary<string, LoginCurrentState> s_States = new ConcurrentDictionary<string, LoginCurrentState>();
        private static Logger m_logger;

        #region Last login

        public static LastLogin GetLastLogin()
        {
            return LastLogin.Load();
        }

        #endregion Last login

        #region Sessions

        /// <summary>
        /// Opens a session for the login in the instance (login) database when the licence has a
        /// seat for it. With keepAlive, the session is touched every KeepSessionAlivePing seconds
        /// so that it does not expire while the program runs.
        /// </summary>
        public static LoginCurrentState RegisterLogin(UserLogin login, Context instContext, bool keepAlive)
        {
            string appName = Singleton<ProductID>.Instance.Name();
            string dbName = login.Context.Configuration != null ? login.Context.Configuration.DatabaseName : null;
            return Register(login.Id, login.UserCode, appName, dbName, instContext, keepAlive);
        }

        /// <summary>
        /// Opens a session for a web login. Applications whose key is excluded from the access count
        /// take no seat.
        /// </summary>
        public static LoginCurrentState RegisterLoginWeb(UserLogin login, string clientKey, string appKey)
        {
            Context context = login.Context;
            string dbName = context.Configuration != null ? context.Configuration.DatabaseName : null;
            return Register(login.Id, login.UserCode, string.IsNullOrEmpty(appKey) ? clientKey : appKey, dbName, context, false);
        }

        /// <summary>
        /// Takes over a session opened by another program (its token was handed on): the session is
        /// touched and, with keepAlive, kept alive by this process.
        /// </summary>
        public static LoginCurrentState RegisterSession(UserSession session, bool keepAlive)
        {
            LoginCurrentState state = new LoginCurrentState();
            state.MySession = session;
            session.LastTouch = session.Context.Storage.GetCurrentTime();
            state.IsActive = session.Save() == Status.Success;
            if (state.IsActive)
            {
                if (keepAlive)
                    StartKeepAlive(state, LicensingModule.GetLicensingModule(session.Context));
                s_States[session.Token] = state;
            }
            return state;
        }

        /// <summary>
        /// Closes the session of the token registered by this process and stops its keep-alive.
        /// </summary>
        public static void LogoutSession(string token)
        {
            LoginCurrentState state;
            if (string.IsNullOrEmpty(token) || !s_States.TryRemove(token, out state))
                return;

            if (state.MyTimer != null)
                state.MyTimer.Dispose();
            state.IsActive = false;
            state.MySession.Closed = true;
            state.MySession.LastTouch = state.MySession.Context.Storage.GetCurrentTime();
            state.MySession.Save();
        }

        private static LoginCurrentState Register(int loginId, string userCode, string appName, string dbName, Context context, bool keepAlive)
        {
            LoginCurrentState state = new LoginCurrentState();
            using (MethodLogger logger = LoggerHelper.CreateMethodLogger(Log, "Register"))
            {
                // Without the licensing module no seat can be counted: the session is refused.
                LicensingModule module = LicensingModule.GetLicensingModule(context);
                if (module == null)
                {
                    state.Error = LicensingStrings.Err_CSNotActivated;
                    return state;
                }
                DateTime now = context.Storage.GetCurrentTime();

                List<UserSession> openSessions = LoadOpenSessions(context, module, now);
                if (openSessions == null)
                {
                    state.Error = LicensingStrings.Txt_ContextInvalid;
                    return state;
                }

                if (!IsExcludedFromAccessCount(appName))
                {
                    // Each other user with an open counted session takes one seat; the user's own
                    // sessions (desktop, add-ins) share the user's seat.
                    int usedSeats = openSessions
                        .Where(x => !IsExcludedFromAccessCount(x.AppName))
                        .Select(x => x.UserCode)
                        .Where(x => !string.Equals(x, userCode, StringComparison.OrdinalIgnoreCase))
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .Count();
                    int allowedSeats = module.GetLicensedUsers("USER");
                    if (usedSeats >= allowedSeats)
                    {
                        logger.Warn("No licence seat for {0}: {1} used of {2}.", userCode, usedSeats, allowedSeats);
                        state.Error = LicensingStrings.Txt_CSMaxUser;
                        return state;
                    }
                }

                UserSession session = new UserSession(context);
                session.UserId = loginId;
                session.UserCode = userCode;
                session.Token = Guid.NewGuid().ToString();
                session.LoginTime = now;
                session.LastTouch = now;
                session.AppName = appName;
                session.DbName = dbName;
                session.Closed = false;
                if (session.Save() != Status.Success)
                {
                    state.Error = LicensingStrings.Txt_ContextInvalid;
                    return state;
                }

                state.MySession = session;
                state.IsActive = true;
                if (keepAlive)
                    StartKeepAlive(state, module);
                s_States[session.Token] = state;
            }
            return state;
        }

        /// <summary>
        /// The sessions not closed; those not touched within the licensing session expiration are
        /// closed first. Null when the sessions can't be read (none at all is an empty list).
        /// </summary>
        private static List<UserSession> LoadOpenSessions(Context context, LicensingModule module, DateTime now)
        {
            UserSessionCollection sessions = new UserSessionCollection(context);
            Status status = sessions.Load(new Criterion(CoreLoginEntity.UserSession, UserSessionAttributes.Closed, false));
            if (status != Status.Success && status != Status.NotFound)
                return null;

            DateTime expired = now.AddSeconds(-module.SessionExpiration);
            List<UserSession> open = new List<UserSession>();
            foreach (UserSession session in sessions)
            {
                if (session.LastTouch < expired)
                {
                    session.Closed = true;
                    session.Save();
                }
                else
                {
                    open.Add(session);
                }
            }
            return open;
        }

        private static bool IsExcludedFromAccessCount(string appName)
        {
            string[] excluded = Singleton<ProductID>.Instance.GetExcludedFromAccessCountAppKeys();
            return !string.IsNullOrEmpty(appName) && excluded != null && excluded.Contains(appName);
        }

        private static void StartKeepAlive(LoginCurrentState state, LicensingModule module)
        {
            int period = (module != null ? module.KeepSessionAlivePing : LicensingSettings1_5.c_DefaultKeepSessionAlivePing) * 1000;
            state.MyTimer = new Timer(x => TouchSession(state), null, period, period);
        }

        private static void TouchSession(LoginCurrentState state)
        {
            try
            {
                UserSession session = state.MySession;
                session.LastTouch = session.Context.Storage.GetCurrentTime();
                if (session.Save() != Status.Success)
                    state.Error = LicensingStrings.Txt_ContextInvalid;
            }
            catch (Exception ex)
            {
                state.Error = ex.Message;
                LoggerHelper.Exception(Log, ex);
            }
        }

        #endregion Sessions

        #region Logins

        /// <summary>
        /// The login of the user code in the current context, or null.
        /// </summary>
        public static UserLogin GetLogin(string userCode)
        {
            Context context = Singleton<Contexts>.Instance.CurrentContext;
            if (context == null || string.IsNullOrEmpty(userCode))
                return null;

            UserLogin login = new UserLogin(context);
            if (login.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.UserCode, userCode)) != Status.Success)
                return null;
            return login;
        }

        /// <summary>
        /// Sets whether the user may log in and renames it (an empty name keeps the current one); a
        /// user code without login gets one. Returns an empty string, or the error.
        /// </summary>
        public static string UpdateUser(string userCode, bool canLogin, string newName)
        {
            Context context = Singleton<Contexts>.Instance.CurrentContext;
            if (context == null)
                return LicensingStrings.Txt_ContextInvalid;
            if (string.IsNullOrEmpty(userCode))
                return LicensingStrings.Txt_LoginCodeInvalid;

            UserLogin login = GetLogin(userCode);
            if (login == null)
            {
                login = new UserLogin(context);
                login.UserCode = userCode;
            }
            login.IsEnabled = canLogin;
            if (!string.IsNullOrEmpty(newName))
                login.UserName = newName;

            Status status = login.Save();
            return status == Status.Success ? string.Empty : status.ToString();
        }

        /// <summary>
        /// Deletes the login of the user code. Returns an empty string, or the error.
        /// </summary>
        public static string DeleteUser(string userCode)
        {
            UserLogin login = GetLogin(userCode);
            if (login == null)
                return LicensingStrings.Txt_UserNotFound;

            Status status = login.Delete();
            return status == Status.Success ? string.Empty : status.ToString();
        }

        #endregion Logins

        #region Licence rights

        public static bool GetIsMultiBureau(Context context)
        {
            return LicensingRights.IsAllowed(LicensingRights.c_MultiBureau, false, context).Successful;
        }

        #endregion Licence rights

        #region Help

        /// <summary>
        /// The help page address with a help token for the current user, or an empty string when
        /// no help address is set up.
        /// </summary>
        public static string GetHelpTokenURL(Context context, string page, string appName)
        {
            context = context ?? Singleton<Contexts>.Instance.CurrentContext;
            CoreModule coreModule = CoreModule.GetCoreModule(context);
            string helpUrl = coreModule != null ? coreModule.GetHelpURL() : null;
            if (string.IsNullOrEmpty(helpUrl))
                return string.Empty;

            string url = helpUrl.TrimEnd('/') + "/" + (page ?? string.Empty).TrimStart('/');
            string token = GetHelpToken(context, coreModule.GetHelpTokenURL());
            string query = "app=" + Uri.EscapeDataString(appName ?? string.Empty);
            if (!string.IsNullOrEmpty(token))
                query += "&token=" + Uri.EscapeDataString(token);
            return url + (url.Contains("?") ? "&" : "?") + query;
        }

        /// <summary>
        /// Posts the current user's HelpTokenForm as JSON to the token address and returns the
        /// token answered. Empty when there is no address or no current login.
        /// </summary>
        public static string GetHelpToken(Context context, string tokenURL)
        {
            context = context ?? Singleton<Contexts>.Instance.CurrentContext;
            if (string.IsNullOrEmpty(tokenURL))
                return string.Empty;

            HelpTokenForm form = new HelpTokenForm();
            if (!form.Initialize(context))
                return string.Empty;

            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                string answer = client.UploadString(tokenURL, JsonConvert.SerializeObject(form));
                return (answer ?? string.Empty).Trim().Trim('"');
            }
        }

        #endregion Help

        #region Timetable templates

        /// <summary>
        /// The addresses of the timetable (activity) templates that the licensing server offers,
        /// with their name and version. Null when none is offered.
        /// </summary>
        public static string[] GetTimetableTemplateLibraryURL(Context context, out Tuple<TemplateInfo, string>[] filesInfos)
        {
            filesInfos = null;
            LicensingModule module = LicensingModule.GetLicensingModule(context);
            if (module == null)
                return null;

            List<RemoteTemplateData> libraries = module.GetLibraryData(TemplateLibraryType.ActivityTemplate);
            if (libraries == null || libraries.Count == 0)
                return null;

            filesInfos = libraries.Select(x => new Tuple<TemplateInfo, string>(x.Info, x.Url)).ToArray();
            return libraries.Select(x => x.Url).ToArray();
        }

        /// <summary>
        /// Imports the timetable template packages; with deleteFiles, each file imported is deleted
        /// afterwards. True when every file was imported.
        /// </summary>
        public static bool ImportTimetableTemplateFiles(List<string> files, Context context, bool deleteFiles)
        {
            if (files == null || files.Count == 0)
                return false;

            bool result = true;
            TimetableTemplateImportExport importer = new TimetableTemplateImportExport(context);
            foreach (string file in files)
            {
                Status status = importer.Import(file);
                if (status != Status.Success)
                {
                    Log.Warn("Timetable template {0} not imported: {1}", file, status);
                    result = false;
                }
                else if (deleteFiles)
                {
                    try
                    {
                        File.Delete(file);
                    }
                    catch (Exception ex)
                    {
                        LoggerHelper.Exception(Log, ex);
                    }
                }
            }
            return result;
        }

        #endregion Timetable templates

        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Licensing.BTLicensing");
                return m_logger;
            }
        }
    }
}
