/*
 * Reads, writes and deletes string-named MAPI properties on Outlook mail and report items under
 * one fixed schema namespace, and builds DASL filters in that same namespace to find folder items
 * by such a property. Each accessor method joins c_schema with the property name, calls the item's
 * PropertyAccessor, and logs any exception instead of throwing it. The search methods format an
 * "@SQL=" filter and hand it to Items.Find, and FindMany continues that search with FindNext. The
 * only shared state is the lazily created logger.
 */
using System;
using System.Collections.Generic;
using OBVATO.Utilities.Logging;

using Outl = Microsoft.Office.Interop.Outlook;

namespace OBVATO.ValriRio.Outlook
{
    public static class OutlookPropertiesHelper
    {
        /// <summary>
        /// Property names for the propName parameters below; the full accessor key is c_schema
        /// followed directly by the name, since c_schema already ends with a slash.
        /// </summary>
        public const string c_PropSavedPath = "JCSavedPath";
        public const string c_PropSaveOnSent = "JCSaveOnSent";
        public const string c_PropNotif = "JCNotif";
        public const string c_PropNeedToSave = "JCNeedToSave";

        public const string c_PropEmailID = "JCEmailID";
        public const string c_PropEmailMatterID = "JCEmailMatterID";
        public const string c_PropEmailUserName = "JCEmailUserName";
        public const string c_PropEmailAuthURL = "JCEmailAuthURL";
        public const string c_PropEmailApiURL = "JCEmailApiURL";
        public const string c_PropEmailTemplateId = "JCEmailTemplateId";
        public const string c_PropEmailEntity = "JCEmailEntity";
        public const string c_PropInstance = "JCInstance";
        public const string c_PropMustUpdateEmailSource = "JCMustUpdateEmailSource";
        public const string c_PropEmailExistingSessionCode = "JCEmailExistingSessionCode";

        public const string c_PropSaveOnSentWeb = "JCSaveOnSentWeb";
        public const string c_PropNeedToSaveWeb = "JCNeedToSaveWeb";

        /// <summary>
        /// Every get, set and delete prefixes this, so all these properties live in one
        /// named-property set and a name here never clashes with the same name in another set.
        /// </summary>
        static string c_schema = "http://schemas.microsoft.com/mapi/string/{027B42C3-34B1-4747-BE57-132DAB904A2C}/";
        /// <summary>
        /// Search prefix for DASL queries, in the same namespace as c_schema, so a query matches
        /// the values stored through PropertyAccessor.
        /// </summary>
        static string c_SqlBase = "@SQL=\"" + c_schema;
        /// <summary>
        /// Placeholder {0} is the property name and {1} the compared value; the two formats differ
        /// only in the type suffix after the name.
        /// </summary>
        const string c_SqlNumeric = "{0}/0x00000005\" = {1}";
        const string c_SqlString = "{0}/0x0000001f\" = {1}";

        static Logger m_logger;

        #region Mail
        /// <summary>
        /// Use this to get custom properties in the normal property accessor
        /// </summary>
        public static string GetCustomProperties(string propName, Outl._MailItem mail)
        {
            // The method logger is disposed when the using block ends, including on the early
            // return inside the try.
            using (LoggerHelper.CreateMethodLogger(Log, "GetCustomProperties"))
            {
                try
                {
                    // A property that is absent or cannot be read raises an exception, which lands
                    // in the catch below.
                    object exist = mail.PropertyAccessor.GetProperty(c_schema + propName);
                    if (exist != null)
                        return exist.ToString();
                }
                catch (Exception ex)
                {
                    // Read failures are logged only at trace level, since a missing property is an
                    // expected case.
                    Log.Trace("GetCustomProperties({0}) Exception : {1}", propName, ex.Message);
                }
            }

            // Both a null value and a failed read end here, so callers cannot tell an absent
            // property from one stored as an empty string.
            return "";
        }

        public static void SetCustomProperties(string propName, Outl._MailItem mail, string value)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "SetCustomProperties"))
            {
                try
                {
                    // The value is always written as a string; failures are logged as errors and
                    // the caller is not told.
                    mail.PropertyAccessor.SetProperty(c_schema + propName, value);
                }
                catch (Exception ex)
                {
                    Log.Error("SetCustomProperties({0}) Exception : {1}", propName, ex.Message);
                }
            }
        }

        public static void DeleteCustomProperties(string propName, Outl._MailItem mail)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "DeleteCustomProperties"))
            {
                try
                {
                    mail.PropertyAccessor.DeleteProperty(c_schema + propName);
                }
                catch (Exception ex)
                {
                    Log.Error("DeleteCustomProperties({0}) Exception : {1}", propName, ex.Message);
                }
            }
        }
        #endregion Mail
        #region Report
        /// <summary>
        /// Use this to get custom properties in the normal property accessor
        /// </summary>
        public static string GetCustomProperties(string propName, Outl._ReportItem report)
        {
            // Same behaviour as the mail overload, for report items.
            using (LoggerHelper.CreateMethodLogger(Log, "GetCustomProperties"))
            {
                try
                {
                    object exist = report.PropertyAccessor.GetProperty(c_schema + propName);
                    if (exist != null)
                        return exist.ToString();
                }
                catch (Exception ex)
                {
                    Log.Trace("GetCustomProperties({0}) Exception : {1}", propName, ex.Message);
                }
            }

            return "";
        }

        public static void SetCustomProperties(string propName, Outl._ReportItem report, string value)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "SetCustomProperties"))
            {
                try
                {
                    report.PropertyAccessor.SetProperty(c_schema + propName, value);
                }
                catch (Exception ex)
                {
                    Log.Error("SetCustomProperties({0}) Exception : {1}", propName, ex.Message);
                }
            }
        }

        public static void DeleteCustomProperties(string propName, Outl._ReportItem report)
        {
            using (LoggerHelper.CreateMethodLogger(Log, "DeleteCustomProperties"))
            {
                try
                {
                    report.PropertyAccessor.DeleteProperty(c_schema + propName);
                }
                catch (Exception ex)
                {
                    Log.Error("DeleteCustomProperties({0}) Exception : {1}", propName, ex.Message);
                }
            }
        }
        #endregion Report

        #region Search
        public static string GetSqlSearchString(string prop, string value)
        {
            // The value goes in verbatim after the equals sign with no quoting or escaping added,
            // so a string comparison needs the caller to supply DASL quotes.
            return c_SqlBase+String.Format(c_SqlString, prop, value);
        }

        public static string GetSqlSearchInt(string prop, int value)
        {
            // Example: prop "JCEmailID" and value 42 give @SQL=" + c_schema +
            // JCEmailID/0x00000005" = 42, with the closing quote coming from the format string.
            return c_SqlBase + String.Format(c_SqlNumeric, prop, value);
        }

        public static object Find(Outl.MAPIFolder folder, string prop, string value)
        {
            object item = null;
            try
            {
                string search = GetSqlSearchString(prop, value);
                // Returns the first match, or null when nothing matches.
                item = folder.Items.Find(search);
            }
            catch
            { }
            // Still null when the query throws, so a malformed filter looks the same as no match.
            return item;
        }
        public static object Find(Outl.MAPIFolder folder, string prop, int value)
        {
            object item = null;
            try
            {
                string search = GetSqlSearchInt(prop, value);
                item = folder.Items.Find(search);
            }
            catch
            { }
            return item;
        }

        public static List<object> FindMany(Outl.MAPIFolder folder, string prop, string value)
        {
            List<object> list = new List<object>();

            try
            {
                string search = GetSqlSearchString(prop, value);
                // The Items collection is held in a local because FindNext continues the search
                // started by Find on that same instance.
                Outl.Items items = folder.Items;
                dynamic item = items.Find(search);
                while (item != null)
                {
                    list.Add(item);
                    // FindNext returns null after the last match, which ends the loop.
                    item = items.FindNext();
                }
            }
            catch
            { 
            }
            // If an exception occurs partway through, the items found so far are still returned.
            return list;
        }

        public static List<object> FindMany(Outl.MAPIFolder folder, string prop, int value)
        {
            List<object> list = new List<object>();

            try
            {
                string search = GetSqlSearchInt(prop, value);
                Outl.Items items = folder.Items;
                dynamic item = items.Find(search);
                while (item != null)
                {
                    list.Add(item);
                    item = items.FindNext();
                }
            }
            catch
            {
            }
            return list;
        }
        #endregion Search
        #region Logging
        /// <summary>
        /// Created on first use and cached in m_logger for every later call.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Tools.Common.Outlook.OutlookPropertiesHelper");
                return m_logger;
            }
        }
        #endregion Logging
    }
}
