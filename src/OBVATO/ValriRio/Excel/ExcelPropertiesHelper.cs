/*
 * Reads and writes string-valued custom document properties on an Excel workbook through
 * late-bound COM calls. Both public methods walk the workbook's CustomDocumentProperties
 * collection and match names case-insensitively. The getter returns the first match's value, and
 * the setter overwrites the first match or adds a new string property. Exceptions are logged and
 * not rethrown, so callers see an empty string or simply no change. Both methods log through one
 * logger that is created on first use.
 */
namespace OBVATO.ValriRio.Excel
{
    using OBVATO.Utilities.Logging;
    using System;
    using Microsoft.Office.Interop.Excel;

    using Excel = Microsoft.Office.Interop.Excel;

    public static class ExcelPropertiesHelper {
        private static Logger m_logger; // instance of logging
        /// <summary>
        /// The numbering follows Office's document property types; only the string type is used
        /// when a property is created.
        /// </summary>
        public enum MsoWorkbookProperties
        {
            msoPropertyTypeNumber = 1,
            msoPropertyTypeBoolean = 2,
            msoPropertyTypeDate = 3,
            msoPropertyTypeString = 4,
            msoPropertyTypeFloat = 5,
        }

        /// <summary>
        /// Property names used as the propName key for the methods below.
        /// </summary>
        public const string c_PropWorkbookID = "JCWorkbookID";
        public const string c_PropMustUpdateWorkbookSource = "JCMustUpdateWorkbookSource";
        public const string c_PropMatterID = "JCDocMatterID";
        public const string c_PropUserName = "JCUserName";
        public const string c_PropAuthURL = "JCAuthURL";
        public const string c_PropApiURL = "JCAPIURL";
        public const string c_PropExistingSessionCode = "JCExistingSessionCode";
        public const string c_PropTemplateId = "JCTemplateId";
        public const string c_PropEntity = "JCEntity";
        public const string c_PropIsEditingTemplate = "JCIsEditingTemplate";
        public const string c_PropInstance = "JCInstance";
        public const string c_PropDocJaltetroDocId = "JCJaltetroDocId";
        public const string c_PropDocSaveFormat = "JCSaveFormat";

        public static string GetCustomProperties(string propName, Excel.Workbook workbook)
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "GetCustomProperties"))
            {
                try
                {
                    // The collection is reached through dynamic, so member errors surface at run
                    // time and are caught below.
                    dynamic oCustomProperties = workbook.CustomDocumentProperties;
                    foreach (var oProperty in oCustomProperties)
                    {
                        dynamic oProp = (dynamic)oProperty;
                        string propertyName = (string)oProp.Name.ToString();
                        // The comparison ignores case, so "jcworkbookid" matches "JCWorkbookID",
                        // and the loop stops at the first match.
                        if (propName.Equals(propertyName, StringComparison.OrdinalIgnoreCase))
                        {
                                ml.Info("{0} = {1}", propName, (string)oProp.Value  );
                                // A value that is not a string, such as a number, fails this cast
                                // (and the one above), throws, and ends in the empty-string
                                // return.
                                return (string)oProp.Value;
                        }
                    }
                    ml.Info("{0} - Not Found", propName);
                }
                catch (System.Exception ex)
                {
                    Log.Error("GetCustomProperties({0}) Exception : {1}", propName, ex.Message);
                }
            }
            // The empty string covers both a missing property and a failure, so callers cannot
            // tell them apart.
            return "";

        }

        public static void SetCustomProperties(string propName, Excel.Workbook workbook, string value)
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "SetCustomProperties"))
            {
                try
                {
                    dynamic oCustomProperties = workbook.CustomDocumentProperties;
                    foreach (var oProperty in oCustomProperties)
                    {
                        dynamic oProp = (dynamic)oProperty;
                        string propertyName = (string)oProp.Name.ToString();
                        if (propName.Equals(propertyName, StringComparison.OrdinalIgnoreCase))
                        {
                            ml.Info("Update " + propName + "| " + oProp.Value + " -> " + value);
                            // An existing property is updated in place instead of being deleted
                            // and added again.
                            oProp.Value = value;
                            return;
                        }
                    }
                    ml.Info("Create " + propName + " = " + value);
                    // Named arguments go to the late-bound Add call, and a new property is always
                    // stored as a string that is not linked to cell content.
                    oCustomProperties.Add(Name: propName, LinkToContent: false, Type: MsoWorkbookProperties.msoPropertyTypeString, Value: value);
                }
                catch (System.Exception ex)
                {
                    Log.Error("SetCustomProperties({0}) Exception : {1}", propName, ex.Message);
                }
            }
        }

        /// <summary>
        /// The logger is built on first access and reused by both methods.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.ValriRio.Excel.ExcelPropertiesHelper");
                return m_logger;
            }
        }
    }
}
