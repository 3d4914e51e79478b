/*
 * Keeps one web session object per open Excel workbook. Each session is built from the workbook's
 * custom properties, with the last session and add-in settings that the base helper stores under
 * c_regKey as fallbacks. GetExcelWorkbookSession is the entry point: it finds the workbook's
 * session in the shared WebAddinHelper.m_Sessions dictionary by its stored ID, creates one through
 * CreateDocSource when none exists, and refreshes it through UpdateDocSource when the workbook's
 * update flag is set. Sessions with the same user name and entity share one Api client, so
 * RemoveSession disconnects only when no other open workbook still uses that client.
 */
using OBVATO.ValriRio.Excel;
using OBVATO.Office.AddIn;
using OBVATO.Utilities.Logging;
using AlvoBex.Client;
using Microsoft.Office.Interop.Excel;

using System;
using System.Collections.Generic;
using System.Linq;

namespace OBVATO.Office.AddIn.Excel.Web
{
    /// <summary>
    /// Static wrapper that fixes the app key and settings key before delegating to WebAddinHelper;
    /// all session state lives in the base class's m_Sessions.
    /// </summary>
    public class  WebExcelAddinHelper : WebAddinHelper
    {
        /// <summary>
        /// Every base-helper call that reads or writes the last session or add-in settings gets
        /// this key, so they all share the same stored values.
        /// </summary>
        private const string c_regKey = "SOFTWARE\\IxdeVex\\Addins\\JE10WEB.Office.AddIn.Excel.Web";
        private const string c_appKey = "YOUR_APP_KEY";

        private static Logger m_logger;

        public static bool ConnectSession(AddinWebSession wc, bool displayUI = true)
        {
            return WebAddinHelper.ConnectSession(wc,c_appKey,c_regKey, displayUI);
        }
        public static void ResetLastSession(AddinWebSession currentSession)
        {
            WebAddinHelper.ResetLastSession(currentSession, c_regKey);
        }
        public static void SetAddinSettings(AddinWebSession settings)
        {
            WebAddinHelper.SetAddinSettings(settings, c_regKey);
        }
        public static void AttachSession(Workbook workbook, AddinWebSession wc)
        {
            // Attach session
            if (string.IsNullOrEmpty(wc.DocId))
            {
                // Read only when the session has no DocId yet; a DocId already set is kept even if
                // it differs from the workbook's property.
                string Id = ExcelPropertiesHelper.GetCustomProperties("JCWorkbookID", workbook);
                if (string.IsNullOrEmpty(Id))
                {
                    // A workbook without an ID gets a fresh GUID, written back to its properties
                    // so later GetExcelWorkbookSession calls find this session under the same key.
                    Id = Guid.NewGuid().ToString();
                    ExcelPropertiesHelper.SetCustomProperties("JCWorkbookID", workbook, Id);
                }
                wc.DocId = Id;
            }
            // Indexer assignment replaces any session already stored under this ID instead of
            // throwing on a duplicate key.
            WebAddinHelper.m_Sessions[wc.DocId] = wc;
        }
        public static void RemoveSession(Workbook workbook, Microsoft.Office.Interop.Excel.Workbooks allOpenWorkbooks)
        {
            // GetExcelWorkbookSession can create and attach a session when the workbook has none,
            // so this may register a session before removing it.
            AddinWebSession checkWc = GetExcelWorkbookSession(workbook);
            if (checkWc != null)
            {
                // Check for other doc sourcing the api as it is not removed
                foreach (Workbook wb in allOpenWorkbooks)
                {
                    if (wb != workbook)
                    {
                        AddinWebSession wc = GetExcelWorkbookSession(wb);
                        if (wc != null && wc.Api == checkWc.Api)  // Another workbook still uses the same API client
                            return;
                    }
                }
                // Reached only when no other open workbook shares the Api client; the entry keyed
                // by DocId is dropped after disconnecting.
                WebAddinHelper.DisconnectSession(checkWc);
                WebAddinHelper.m_Sessions.Remove(checkWc.DocId);
            }
        }
        public static AddinWebSession CreateDocSource(Workbook workbook)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "CreateDocSource"))
            {
                AddinWebSession workbookSession = new AddinWebSession();
                // UpdateDocSource fills every value and also attaches the session, so the returned
                // session is already in m_Sessions.
                UpdateDocSource(workbook, workbookSession);
                return workbookSession;
            }
        }
        public static void UpdateDocSource(Workbook workbook, AddinWebSession workbookSession)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "LoadDocSource"))
            {
                string iDocMatterID = ExcelPropertiesHelper.GetCustomProperties("JCDocMatterID", workbook);
                string iJaltetroDocId = ExcelPropertiesHelper.GetCustomProperties("JCJaltetroDocId", workbook);


                // IF not documents, get defaults from last session
                AddinWebSession lastSession = WebAddinHelper.GetLastSession(c_regKey);
                AddinWebSession settings = WebAddinHelper.GetAddinSettings(c_regKey);

                // The workbook's user name is written into lastSession as a fallback, so both the
                // Api match below and DefaultUserName see it.
                if (string.IsNullOrEmpty(lastSession.DefaultUserName))
                {
                    lastSession.DefaultUserName = ExcelPropertiesHelper.GetCustomProperties("JCUserName", workbook);
                }


                string authUrl = ExcelPropertiesHelper.GetCustomProperties("JCAuthURL", workbook);
                if (string.IsNullOrEmpty(authUrl))
                {
                    authUrl = lastSession.AuthentificationURL;
                }
                string templateId = ExcelPropertiesHelper.GetCustomProperties("JCTemplateId", workbook);
                string isEditingTem = ExcelPropertiesHelper.GetCustomProperties("JCIsEditingTemplate", workbook);
                string entity = ExcelPropertiesHelper.GetCustomProperties("JCEntity", workbook);
                string saveFormat = ExcelPropertiesHelper.GetCustomProperties("JCSaveFormat", workbook);
                int sfInt = 0;
                // SaveFormat changes only for a parsable number: "2" sets it to 2, while an empty
                // or non-numeric value keeps the session's previous SaveFormat.
                if (!string.IsNullOrEmpty(saveFormat) && int.TryParse(saveFormat, out sfInt))
                {
                    workbookSession.SaveFormat = sfInt;
                }

                if (string.IsNullOrEmpty(entity))
                {
                    entity = lastSession.DefaultEntity;
                }

                // Docs customs Properties
                int matterId;
                // The matter description is cleared only when the matter ID actually changes, so a
                // refresh with the same ID keeps it.
                if (int.TryParse(iDocMatterID, out matterId) && workbookSession.MatterId != matterId)
                {
                    workbookSession.MatterId = matterId;
                    workbookSession.MatterDescription = "";
                }
                int jaltetroDocId;
                if (int.TryParse(iJaltetroDocId, out jaltetroDocId) && workbookSession.JaltetroDocId != jaltetroDocId)
                {
                    workbookSession.JaltetroDocId = jaltetroDocId;
                }
                int iTemId;
                if (int.TryParse(templateId, out iTemId))
                {
                    workbookSession.TemplateId = iTemId;
                }
                bool bIsEditing;
                if (bool.TryParse(isEditingTem, out bIsEditing))
                {
                    workbookSession.IsEditingModel = bIsEditing;
                }

                // Reuse the api client of an existing session with the same user and entity
                AddinWebSession matchingSession = WebAddinHelper.m_Sessions.Values.FirstOrDefault(x => (x.Api != null && x.Api.UserName == lastSession.DefaultUserName && x.Api.EntityKey == entity));
                if (matchingSession != null)
                {
                    workbookSession.Api = matchingSession.Api;
                }


                // All default values from lastSession
                workbookSession.AuthentificationURL = authUrl;
                workbookSession.DefaultUserName = lastSession.DefaultUserName;
                workbookSession.LastValidPassword = lastSession.LastValidPassword;
                workbookSession.DefaultEntity = entity;
                workbookSession.EntityName = lastSession.EntityName;
                workbookSession.OverrideSave = settings.OverrideSave;

                workbookSession.CurrentDocName = workbook.FullName;

                // Runs after all fields above are set and before AttachSession registers the
                // session.
                LoadDataDescriptions(workbookSession);

                // Attach session
                AttachSession(workbook, workbookSession);
            }
        }

        /// <summary>
        /// Must update workbook session
        /// </summary>
        public static bool MustUpdateDocSource(Workbook workbook)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "MustUpdateDocSource"))
            {
                bool bMustUpdate = false;
                // The flag is one-shot: any non-empty value is cleared after reading. "true"
                // returns true; a value that does not parse as a bool returns false but is still
                // cleared.
                string mustUpdate = ExcelPropertiesHelper.GetCustomProperties("JCMustUpdateWorkbookSource", workbook);
                if (!string.IsNullOrEmpty(mustUpdate))
                {
                    bool.TryParse(mustUpdate, out bMustUpdate);
                    ExcelPropertiesHelper.SetCustomProperties("JCMustUpdateWorkbookSource", workbook, "");
                }
                return bMustUpdate;
            }
        }
        public static AddinWebSession GetExcelWorkbookSession(Workbook workbook)
        {
            AddinWebSession session = null;
            using (LoggerHelper.CreateMethodLogger(Log, "GetExcelWorkbookSession"))
            {
                // Retrieve the session attached to this workbook
                string sWorkbookID = ExcelPropertiesHelper.GetCustomProperties("JCWorkbookID", workbook);
                if (!string.IsNullOrEmpty(sWorkbookID))
                {
                    // A stored ID with no dictionary entry, as after RemoveSession, falls through
                    // to creating a new session.
                    if (!WebAddinHelper.m_Sessions.TryGetValue(sWorkbookID, out session))
                    {
                        session = null;
                    }
                }
                // No session found, create one from the workbook properties
                if (session == null)
                {
                    // The method never returns null, and the update flag is only read, and so only
                    // cleared, when an existing session was found.
                    session = CreateDocSource(workbook);
                }
                else if (MustUpdateDocSource(workbook))
                {
                    // Update workbook session
                    UpdateDocSource(workbook, session);
                }
            }
            return session;
        }

        private static Logger Log
        {
            get
            {
                // Created on first access and cached in m_logger for later calls.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Office.AddIn.Excel.Web.ExcelAddinHelper");
                return m_logger;
            }
        }
    }
}
