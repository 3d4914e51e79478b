/*
 * Reads and writes string values in a PowerPoint presentation's custom document properties,
 * matching names without regard to case. Both accessors walk the property collection through
 * late-bound dynamic calls and log each lookup through a per-method trace. Values pass through
 * MaskSecret first, so the session code is never written to the log. Exceptions are caught and
 * logged rather than thrown, so callers get an empty string or an unchanged document instead.
 */
using System;
using OBVATO.Utilities.Logging;

namespace OBVATO.Office.Addin.PowerPoint.Web
{
    public static class PowerPointPropertiesHelper
    {
        /// <summary>
        /// Property names used as keys in the presentation's custom properties; of these, only the
        /// session code gets special handling here, where its value is masked in logs.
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

		private static Logger m_logger;

        /// <summary>
        /// Values mirror Office's custom property type codes passed to Add; this class only creates
        /// string properties.
        /// </summary>
        public enum MsoWorkbookProperties
        {
            msoPropertyTypeNumber = 1,
            msoPropertyTypeBoolean = 2,
            msoPropertyTypeDate = 3,
            msoPropertyTypeString = 4,
            msoPropertyTypeFloat = 5
        };

        public static string GetCustomProperties(string propName, Microsoft.Office.Interop.PowerPoint.Presentation presentation)
        {
            using (MethodLogger mtrace = LoggerHelper.CreateMethodLogger(Log, "GetCustomProperties"))
            {
                try
                {
					dynamic properties = presentation.CustomDocumentProperties;
                    foreach (dynamic prop in properties)
                    { 
                        // The first case-insensitive match wins, so "jcentity" finds "JCEntity".
                        if (propName.Equals(prop.Name.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            // A non-string value makes this cast throw; the catch logs it and the
                            // method returns an empty string.
                            mtrace.Info(propName + " = " + MaskSecret(propName, (string)prop.Value));
                            return (string)prop.Value;
                        }
                    }
                    mtrace.Info(propName + " - Not Found");
                }
                catch (Exception ex)
                {
                    Log.Error("GetCustomProperties({0}) Exception : {1}", propName, ex.Message);
                }
            }
            // Reached when the name is absent or an exception occurred, so an empty result cannot
            // tell missing from empty.
            return "";
        }

        public static void SetCustomProperties(string propName, Microsoft.Office.Interop.PowerPoint.Presentation presentation, string value)
        {
            using (MethodLogger mtrace = LoggerHelper.CreateMethodLogger(Log, "SetCustomProperties"))
            {
                try
                {
                    dynamic properties = presentation.CustomDocumentProperties;
                    foreach (dynamic prop in properties)
                    {
                        if (propName.Equals(prop.Name.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            mtrace.Info("Update " + propName + "| " + MaskSecret(propName, (object)prop.Value) + " -> " + MaskSecret(propName, value));
                            // An existing property keeps its position and is overwritten in place.
                            prop.Value = value;
                            return;
                        }
                    }
                    mtrace.Info("Create " + propName + " = " + MaskSecret(propName, value));
                    // A new property is always string-typed and not linked to document content.
                    properties.Add(Name: propName, LinkToContent: false, Type: MsoWorkbookProperties.msoPropertyTypeString, Value: value);
                }
                catch (Exception ex)
                {
                    Log.Error("SetCustomProperties({0}) Exception : {1}", propName, ex.Message);
                }
            }
        }

        private static string MaskSecret(string propName, object value)
        {
            if (c_PropExistingSessionCode.Equals(propName, StringComparison.OrdinalIgnoreCase))
                return "***";
            return Convert.ToString(value);
        }

		private static Logger Log
		{
			get
			{
				// The logger is created on first access and reused afterwards.
				if (m_logger == null)
				{
					m_logger = Logger.GetLogger("OBVATO.ValriRio.Excel.ExcelPropertiesHelper");
				}
				return m_logger;
			}
		}

	}
}
