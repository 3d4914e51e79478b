/*
 * Converts two report template columns between their stored form and their in-memory form, and
 * leaves every other attribute to the base class. ToAttribute turns the stored text into a Version
 * and the stored JSON into a ReportCustomParams object. FromAttribute does the reverse when the
 * values are written. The two methods must stay symmetric, or a value saved by one will not read
 * back through the other.
 */
using System;
using Newtonsoft.Json;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DocGenerator.DataAccess
{
    /// <summary>
    /// Data access for the report templates. The version is stored as its text ("1.2") and the
    /// custom parameters as JSON.
    /// </summary>
    internal class DAReportTemplate : DataAccessBase
    {
        private Logger m_logger;

        public DAReportTemplate(DbStorage storage)
            : base(DocGeneratorEntity.ReportTemplate, storage)
        {
        }

        /// <summary>
        /// A value that is not a string, or text that Version.TryParse rejects, becomes null rather
        /// than failing. For example, "1.2" gives Version 1.2, while "abc" or a number gives null.
        /// </summary>
        public override object ToAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(ReportTemplateAttributes.Version))
            {
                Version version;
                return value is string text && Version.TryParse(text, out version) ? version : null;
            }
            if (attribute.Equals(ReportTemplateAttributes.CustomParams))
            {
                // Null, empty or whitespace text gives null. Malformed JSON makes JsonConvert
                // throw instead of returning null.
                return value is string json && !string.IsNullOrWhiteSpace(json) ? JsonConvert.DeserializeObject<ReportCustomParams>(json) : null;
            }
            return base.ToAttribute(attribute, value);
        }

        /// <summary>
        /// Null stays null for both columns. A Version is written through ToString, so Version(1,
        /// 2) is stored as "1.2" and parses back to the same value in ToAttribute.
        /// </summary>
        public override object FromAttribute(Enum attribute, object value)
        {
            if (attribute.Equals(ReportTemplateAttributes.Version))
            {
                return value != null ? value.ToString() : null;
            }
            if (attribute.Equals(ReportTemplateAttributes.CustomParams))
            {
                return value != null ? JsonConvert.SerializeObject(value) : null;
            }
            return base.FromAttribute(attribute, value);
        }

        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DocGenerator.DataAccess.DAReportTemplate")); } }
    }
}
