/*
 * Keeps one web add-in session per Outlook mail or report item, plus a single explorer session, in
 * the m_Sessions store inherited from WebAddinHelper. Items are keyed by a GUID stored in their
 * "JCEmailID" custom property, and the explorer session uses the fixed key "OlExplorer". The Get
 * methods look up that key, build and register a new session when it is missing, and refresh an
 * existing one only when the item's update flag is set. Session fields come from the item's custom
 * properties, falling back to the last session saved under c_regKey. An already connected Api with
 * the same user name and entity is reused instead of starting a new login.
 */
using OBVATO.Office.AddIn;
using OBVATO.Utilities.Logging;
using AlvoBex.Business;
using AlvoBex.Utilities;
using Microsoft.Office.Interop.Outlook;
using OBVATO.Business.UI;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using OBVATO.ValriRio.Outlook;

namespace OBVATO.Office.AddIn.Outlook.Web
{
    /// <summary>
    /// Every member is static, so all callers share the one inherited session store.
    /// </summary>
    public class WebOutlookAddinHelper : WebAddinHelper
    {
        #region "Constants"
        /// <summary>
        /// Registry key passed to the base helpers to read, connect and reset the last saved
        /// session.
        /// </summary>
        private const string c_regKey = "SOFTWARE\\IxdeVex\\Addins\\JE10WEB.Office.AddIn.Outlook.Web";
        #endregion

        private const string c_appKey = "YOUR_APP_KEY";

        /// <summary>
        /// Backing field for Log; it stays null until the first logging call.
        /// </summary>
        private static Logger m_logger;

        #region "Session handlers"
        /// <summary>
        /// Supplies this add-in's app key and registry key to the base ConnectSession and passes
        /// displayUI and the modeless MFA callback through unchanged.
        /// </summary>
        public static bool ConnectSession(AddinWebSession wc, bool displayUI, Action onModlessMFAComplete)
        {
            return WebAddinHelper.ConnectSession(wc, c_appKey, c_regKey, displayUI, onModlessMFAComplete);
        }

        public static void ResetLastSession(AddinWebSession currentSession)
        {
            ResetLastSession(currentSession, c_regKey);
        }

        /// <summary>
        /// Only a connected session is logged out and removed; a null or disconnected session stays
        /// in the store.
        /// </summary>
        public static void DisconnectOutlookSession(AddinWebSession wc)
        {
            if (wc != null)
            {
                if (wc.IsConnected)
                {
                    try
                    {
                        wc.Api.Logout();
                        // The single logout ping is sent only when the server supplied a logout
                        // URL.
                        if (!string.IsNullOrEmpty(wc.Api.SSOLogoutURL))
                        {
                            WebBrowserWebSsoRequest.PingFederateSLO(wc.Api.SSOLogoutURL, null);
                        }
                    }
                    catch
                    {

                    }
                    finally
                    {
                        // Because this runs in finally, the entry is removed even when Logout or
                        // the logout ping throws; a session with no DocId is taken to be the
                        // explorer one.
                        if (!string.IsNullOrEmpty(wc.DocId))
                        {
                            m_Sessions.Remove(wc.DocId);
                        }
                        else
                        {
                            m_Sessions.Remove("OlExplorer");
                        }
                    }
                }
            }
        }


        public static void AttachExplorerSession(AddinWebSession wc)
        {
            // The indexer replaces any earlier explorer session instead of throwing as Add would
            // on a duplicate key.
            m_Sessions["OlExplorer"] = wc;
        }

        public static void RemoveExplorerSession()
        {
            m_Sessions.Remove("OlExplorer");
        }
        public static AddinWebSession CreateExplorerSource()
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "CreateExplorerSource"))
            {
                ml.Debug("CreateExplorerSource");
                AddinWebSession wc = new AddinWebSession();
                // The update also registers the model, so the returned session is already stored
                // under "OlExplorer".
                UpdateExplorerSource(wc);
                return wc;
            }
        }

        public static void UpdateExplorerSource(AddinWebSession explorerModel)
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "UpdateExplorerSource"))
            {
                AddinWebSession lastSession = GetLastSession(c_regKey);
                string authUrl = lastSession.AuthentificationURL;
                string sessionCode = lastSession.ExistingSessionCode;
                string entity = lastSession.DefaultEntity;
                // Reuses the Api of the first stored session whose user name and entity match the
                // last saved session. For example, with last user "a", entity "E1" and a mail
                // session connected as a/E1, the explorer gets that same Api object. With no
                // match, Api keeps its current value.
                AddinWebSession ws = m_Sessions.Values.FirstOrDefault(x => x.Api != null && x.Api.UserName == lastSession.DefaultUserName && x.Api.EntityKey == entity);
                if (ws != null)
                    explorerModel.Api = ws.Api;
                explorerModel.AuthentificationURL = authUrl;
                explorerModel.DefaultUserName = lastSession.DefaultUserName;
                explorerModel.LastValidPassword = lastSession.LastValidPassword;
                explorerModel.DefaultEntity = entity;
                explorerModel.EntityName = lastSession.EntityName;
                // Runs after all fields are copied; the model then replaces whatever was stored
                // under "OlExplorer".
                LoadDataDescriptions(explorerModel);
                AttachExplorerSession(explorerModel);
            }
        }

        public static AddinWebSession GetOutlookExplorerSession()
        {
            AddinWebSession wc = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetOutlookExplorerSession"))
            {
                // A missing key and a stored null both end in a fresh session being created and
                // registered.
                if (!m_Sessions.TryGetValue("OlExplorer", out wc))
                {
                    wc = null;
                }

                if (wc == null)
                {
                    wc = CreateExplorerSource();
                }
            }
            return wc;
        }
        #endregion
        #region "Email methods"

        public static void AttachSession(MailItem mail, AddinWebSession wc)
        {
            // A DocId is given only once, so a session's store key never changes. If the mail has
            // no GUID yet, a new one is written to it so later lookups find the same entry.
            if (string.IsNullOrEmpty(wc.DocId))
            {
                string guid = OutlookPropertiesHelper.GetCustomProperties("JCEmailID", mail);
                if (string.IsNullOrEmpty(guid))
                {
                    guid = System.Guid.NewGuid().ToString();
                    OutlookPropertiesHelper.SetCustomProperties("JCEmailID", mail, guid);
                }
                wc.DocId = guid;
            }
            m_Sessions[wc.DocId] = wc;
        }

        public static void RemoveSession(MailItem mail)
        {
            // GetOutlookEmailSession creates and stores a session when none is found, so the
            // removal below drops that entry as well.
            AddinWebSession wc = GetOutlookEmailSession(mail);
            DisconnectSession(wc); //close normally
            if (wc != null)
            { 
                m_Sessions.Remove(wc.DocId);
            }
        }

        public static AddinWebSession CreateEmailSource(MailItem mail)
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "CreateEmailSource"))
            {
                ml.Debug("CreateEmailSource");
                AddinWebSession wc = new AddinWebSession();
                UpdateEmailSource(mail, wc);
                return wc;
            }
        }

        public static void UpdateEmailSource(MailItem mail, AddinWebSession emailModel)
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "LoadEmailSource"))
            {
                ml.Debug("UpdateEmailSource");
                AddinWebSession lastSession = GetLastSession(c_regKey);
                // Each value is read from the mail's custom properties. Empty values are then
                // replaced by the last saved session's values.
                string matterId = OutlookPropertiesHelper.GetCustomProperties("JCEmailMatterID", mail);
                string authUrl = OutlookPropertiesHelper.GetCustomProperties("JCEmailAuthURL", mail);
                string sessionCode = OutlookPropertiesHelper.GetCustomProperties("JCEmailExistingSessionCode", mail);
                string tid = OutlookPropertiesHelper.GetCustomProperties("JCEmailTemplateId", mail);
                string entity = OutlookPropertiesHelper.GetCustomProperties("JCEmailEntity", mail);
                // The mail's user name is used only when the registry has none. It also drives the
                // Api match below and is copied to the model.
                if (string.IsNullOrEmpty(lastSession.DefaultUserName))
                    lastSession.DefaultUserName = OutlookPropertiesHelper.GetCustomProperties("JCEmailUserName", mail);
                if (string.IsNullOrEmpty(authUrl)) authUrl = lastSession.AuthentificationURL;
                if (string.IsNullOrEmpty(sessionCode)) sessionCode = lastSession.ExistingSessionCode;
                if (string.IsNullOrEmpty(entity)) entity = lastSession.DefaultEntity;
                int iMatterId;
                // A missing or non-numeric matter id leaves MatterId unchanged. With MatterId 12
                // and property "15", the id becomes 15 and the description is cleared so the old
                // text does not stay with the new id. With property "12", nothing changes.
                if (int.TryParse(matterId, out iMatterId))
                {
                    if (emailModel.MatterId != iMatterId)
                    {
                        emailModel.MatterId = iMatterId;
                        emailModel.MatterDescription = "";
                    }
                }
                int iTid;
                // TemplateId changes only when the property parses; otherwise it keeps its
                // previous value.
                if (int.TryParse(tid, out iTid))
                {
                    emailModel.TemplateId = iTid;
                }
                AddinWebSession ws = m_Sessions.Values.FirstOrDefault(x => x.Api != null && x.Api.UserName == lastSession.DefaultUserName && x.Api.EntityKey == entity);
                if (ws != null)
                    emailModel.Api = ws.Api;
                emailModel.AuthentificationURL = authUrl;
                emailModel.DefaultUserName = lastSession.DefaultUserName;
                emailModel.LastValidPassword = lastSession.LastValidPassword;
                emailModel.DefaultEntity = entity;
                emailModel.EntityName = lastSession.EntityName;
                LoadDataDescriptions(emailModel);
                // Done last, so the model is registered under the mail's GUID only after it is
                // fully filled.
                AttachSession(mail, emailModel);
            }

        }

        /// <summary>
        /// Reads and clears a one-shot flag. It returns true only when the text parses as a boolean
        /// true. Any non-empty value, even unparsable text that returns false, is reset to empty so
        /// the flag causes at most one refresh.
        /// </summary>
        public static bool MustUpdateDocSource(MailItem mail)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "MustUpdateDocSource"))
            {
                bool mustUpdateEmail = false;
                string str = OutlookPropertiesHelper.GetCustomProperties("JCMustUpdateEmailSource", mail);
                if (!string.IsNullOrEmpty(str))
                {
                    bool.TryParse(str, out mustUpdateEmail);
                    OutlookPropertiesHelper.SetCustomProperties("JCMustUpdateEmailSource", mail, "");
                }
                return mustUpdateEmail;
            }
        }

        public static AddinWebSession GetOutlookEmailSession(MailItem mail)
        {

            AddinWebSession wc = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetOutlookEmailSession"))
            {
                // A mail without a GUID has never been attached, so the lookup is skipped and a
                // new session is created, which also writes the GUID.
                string uid = OutlookPropertiesHelper.GetCustomProperties("JCEmailID", mail);
                if (!string.IsNullOrEmpty(uid))
                {
                    if (!m_Sessions.TryGetValue(uid, out wc))
                    {
                        wc = null;
                    }
                }

                // The update flag is checked only for sessions already stored. A newly created
                // session does not read or clear it, so the flag stays set until a later lookup of
                // that existing session.
                if (wc == null)
                {
                    wc = CreateEmailSource(mail);
                }
                else if (MustUpdateDocSource(mail))
                {
                    UpdateEmailSource(mail, wc);
                }
            }
            return wc;
        }
        #endregion

        #region "Report methods"

        /// <summary>
        /// Same as the mail version, but the "JCEmailID" property and the store are shared, so mail
        /// and report keys live in one key space.
        /// </summary>
        public static void AttachSession(ReportItem report, AddinWebSession wc)
        {
            if (string.IsNullOrEmpty(wc.DocId))
            {
                string guid = OutlookPropertiesHelper.GetCustomProperties("JCEmailID", report);
                if (string.IsNullOrEmpty(guid))
                {
                    guid = System.Guid.NewGuid().ToString();
                    OutlookPropertiesHelper.SetCustomProperties("JCEmailID", report, guid);
                }
                wc.DocId = guid;
            }
            m_Sessions[wc.DocId] = wc;
        }

        public static void RemoveSession(ReportItem report)
        {
            // As with mail, the lookup may create and register a session before it is disconnected
            // and removed.
            AddinWebSession wc = GetOutlookEmailSession(report);
            DisconnectSession(wc); //close normally
            if (wc != null)
            {
                m_Sessions.Remove(wc.DocId);
            }
        }

        public static AddinWebSession CreateEmailSource(ReportItem report)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "CreateEmailSource"))
            {
                AddinWebSession wc = new AddinWebSession();
                UpdateEmailSource(report, wc);
                return wc;
            }
        }

        /// <summary>
        /// Unlike the mail version, it reads no auth URL or session code, so AuthentificationURL
        /// keeps its current value.
        /// </summary>
        public static void UpdateEmailSource(ReportItem report, AddinWebSession emailModel)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "LoadEmailSource"))
            {
                string matterId = OutlookPropertiesHelper.GetCustomProperties("JCEmailMatterID", report);
                AddinWebSession lastSession = GetLastSession(c_regKey);
                if (string.IsNullOrEmpty(lastSession.DefaultUserName))
                    lastSession.DefaultUserName = OutlookPropertiesHelper.GetCustomProperties("JCEmailUserName", report);
                string tid = OutlookPropertiesHelper.GetCustomProperties("JCEmailTemplateId", report);
                string entity = OutlookPropertiesHelper.GetCustomProperties("JCEmailEntity", report);
                if (string.IsNullOrEmpty(entity)) entity = lastSession.DefaultEntity;
                int iMatterId;
                // Same matter rule as for mail: a changed numeric id clears MatterDescription, and
                // a missing or unparsable id leaves both fields as they are.
                if (int.TryParse(matterId, out iMatterId))
                {
                    if (emailModel.MatterId != iMatterId)
                    {
                        emailModel.MatterId = iMatterId;
                        emailModel.MatterDescription = "";
                    }
                }
                int iTid;
                if (int.TryParse(tid, out iTid))
                {
                    emailModel.TemplateId = iTid;
                }
                // Reuses a connected Api matching the user and entity, exactly as for mail, so one
                // login can serve mail, report and explorer sessions.
                AddinWebSession ws = m_Sessions.Values.FirstOrDefault(x => x.Api != null && x.Api.UserName == lastSession.DefaultUserName && x.Api.EntityKey == entity);
                if (ws != null)
                    emailModel.Api = ws.Api;
                emailModel.DefaultUserName = lastSession.DefaultUserName;
                emailModel.LastValidPassword = lastSession.LastValidPassword;
                emailModel.DefaultEntity = entity;
                emailModel.EntityName = lastSession.EntityName;
                LoadDataDescriptions(emailModel);
                AttachSession(report, emailModel);
            }

        }

        /// <summary>
        /// Same read-and-clear flag as the mail version: a non-empty value is reset to empty after
        /// it is parsed.
        /// </summary>
        public static bool MustUpdateDocSource(ReportItem report)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "MustUpdateDocSource"))
            {
                bool mustUpdateEmail = false;
                string str = OutlookPropertiesHelper.GetCustomProperties("JCMustUpdateEmailSource", report);
                if (!string.IsNullOrEmpty(str))
                {
                    bool.TryParse(str, out mustUpdateEmail);
                    OutlookPropertiesHelper.SetCustomProperties("JCMustUpdateEmailSource", report, "");
                }
                return mustUpdateEmail;
            }
        }

        /// <summary>
        /// Same lookup order as for mail: GUID key, create when missing, refresh only when the flag
        /// is set.
        /// </summary>
        public static AddinWebSession GetOutlookEmailSession(ReportItem report)
        {

            AddinWebSession wc = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetOutlookEmailSession"))
            {
                string uid = OutlookPropertiesHelper.GetCustomProperties("JCEmailID", report);
                if (!string.IsNullOrEmpty(uid))
                {
                    if (!m_Sessions.TryGetValue(uid, out wc))
                    {
                        wc = null;
                    }
                }

                if (wc == null)
                {
                    wc = CreateEmailSource(report);
                }
                else if (MustUpdateDocSource(report))
                {
                    UpdateEmailSource(report, wc);
                }
            }
            return wc;
        }
        #endregion
        #region "Properties"
        /// <summary>
        /// Created on first access and cached in m_logger, so every method after the first reuses
        /// one logger.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("OBVATO.Office.AddIn.Outlook.Web.WebOutlookAddinHelper");

                }
                return m_logger;
            }
        }
        #endregion
    }
}
