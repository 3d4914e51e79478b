using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml.CustomProperties;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.VariantTypes;
using OBVATO.Utilities.Logging;

namespace OBVATO.Utilities.Word
{
    /// <summary>
    /// Reads and writes the custom text properties of an Office Open XML file. Each kind of file
    /// opens its own package and hands its custom properties part to the helpers here.
    /// </summary>
    public abstract class OpenXmlDocument
    {
        /// <summary>
        /// The format id of user-defined document properties.
        /// </summary>
        private const string c_UserDefinedPropertiesFormatId = "{D5CDD505-2E9C-101B-9397-08002B2CF9AE}";

        protected readonly string m_FileName;
        private Logger m_logger;

        protected OpenXmlDocument(string fileName)
        {
            m_FileName = fileName;
        }

        public string FileName
        {
            get { return m_FileName; }
        }

        public abstract string GetCustomStringProperty(string propertyName);

        public abstract void SetCustomProperties(IEnumerable<OpenXmlPropertyInfo> properties);

        /// <summary>
        /// The text of the property, or an empty string when the file has no such property.
        /// </summary>
        protected string GetCustomStringProperty(CustomFilePropertiesPart part, string propertyName)
        {
            if (part == null || part.Properties == null)
            {
                return "";
            }
            CustomDocumentProperty property = part.Properties.Elements<CustomDocumentProperty>().FirstOrDefault(x => x.Name != null && x.Name.Value == propertyName);
            return property == null ? "" : property.InnerText;
        }

        /// <summary>
        /// Writes each property as text, replacing one of the same name, then numbers the
        /// properties again from 2, as the format requires.
        /// </summary>
        protected void SetCustomProperties(CustomFilePropertiesPart part, IEnumerable<OpenXmlPropertyInfo> properties)
        {
            Properties root = part.Properties;
            foreach (OpenXmlPropertyInfo info in properties)
            {
                foreach (CustomDocumentProperty existing in root.Elements<CustomDocumentProperty>().Where(x => x.Name != null && x.Name.Value == info.Name).ToList())
                {
                    existing.Remove();
                }
                CustomDocumentProperty property = new CustomDocumentProperty()
                {
                    FormatId = c_UserDefinedPropertiesFormatId,
                    Name = info.Name,
                    VTLPWSTR = new VTLPWSTR(info.Value ?? "")
                };
                root.AppendChild(property);
            }

            int propertyId = 2;
            foreach (CustomDocumentProperty property in root.Elements<CustomDocumentProperty>())
            {
                property.PropertyId = propertyId++;
            }
            root.Save();
        }

        protected Logger Log
        {
            get { return m_logger ?? (m_logger = Logger.GetLogger(GetType().FullName)); }
        }
    }
}
