/*
 * Reads and writes custom document properties of a PowerPoint file through the Open XML SDK, and
 * hands the actual property work to base-class helpers that take a CustomFilePropertiesPart. Both
 * methods open the file on each call and log any exception as a warning instead of throwing it.
 */
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using OBVATO.Utilities.Logging;
using System.Collections.Generic;
using System;

namespace OBVATO.Utilities.Word
{
    public class PowerPointOpenXmlDocument : OpenXmlDocument
    {
        public PowerPointOpenXmlDocument(string fileName)
            : base(fileName)
        {}

        /// <summary>
        /// Returns an empty string when opening or reading fails; the result for a missing part or
        /// property depends on the base helper.
        /// </summary>
        public override string GetCustomStringProperty(string propertyName)
        {
            string retVal = "";
            try
            {
                // Opened read-only since this only reads; if the file cannot be opened,
                // the warning path is taken.
                using (PresentationDocument document = PresentationDocument.Open(m_FileName, false))
                {
                    retVal = GetCustomStringProperty(document.CustomFilePropertiesPart, propertyName);
                }
            }
            catch (Exception e)
            {
                LoggerHelper.Exception(Log, e, Logger.Level.Warning);
            }
            return retVal;
        }

        public override void SetCustomProperties(IEnumerable<OpenXmlPropertyInfo> properties)
        {
            try
            {
                using (PresentationDocument document = PresentationDocument.Open(m_FileName, true))
                {
                    CustomFilePropertiesPart customFileProperties = document.CustomFilePropertiesPart;
                    // A presentation without custom properties gets a new part with an empty
                    // Properties root before the base helper writes into it.
                    if (customFileProperties == null)
                    {
                        customFileProperties = document.AddCustomFilePropertiesPart();
                        customFileProperties.Properties = new Properties();
                    }
                    SetCustomProperties(customFileProperties, properties);
                }
            }
            catch (Exception e)
            {
                LoggerHelper.Exception(Log, e, Logger.Level.Warning);
            }
        }
    }
}
