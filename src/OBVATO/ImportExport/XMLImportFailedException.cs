/*
 * Exception for a failed XML import that carries a serialized excerpt of the offending data
 * contract and appends it to Message.
 */
using System;
using System.Linq;
using System.Text;

using System.Runtime.Serialization;

using OBVATO.DataContracts;

namespace OBVATO.ImportExport
{
    public class XMLImportFailedException : Exception
    {
        /// <summary>
        /// Holds at most 500 characters of indented XML, plus a " [...] " marker when cut; null
        /// when no data was given.
        /// </summary>
        private string m_InvalidObject;

        public XMLImportFailedException(IDCObject invalidData, string message)
            : base(message)
        {
            if (invalidData != null)
            {
                // Serializes with the runtime type of invalidData, so the members of the concrete
                // contract are written.
                var serializer = new DataContractSerializer(invalidData.GetType());
                var settings = new System.Xml.XmlWriterSettings()
                {
                    Encoding = new UnicodeEncoding(false, false), // no BOM in a .NET string
                    Indent = true,
                    IndentChars = "  ",
                    NewLineChars = "\r\n",
                    NewLineHandling = System.Xml.NewLineHandling.Replace,
                    OmitXmlDeclaration = true
                };

                using (var textWriter = new System.IO.StringWriter())
                {
                    string text;
                    using (var xmlWriter = System.Xml.XmlWriter.Create(textWriter, settings))
                    {
                        serializer.WriteObject(xmlWriter, invalidData);
                    }
                    text = textWriter.ToString();

                    // Example: XML of 1200 characters keeps its first 500 followed by " [...] ",
                    // while 300 characters are kept whole.
                    this.m_InvalidObject = text.Substring(0, Math.Min(text.Length, 500));
                    if (text.Length != m_InvalidObject.Length)
                    {
                        m_InvalidObject += " [...] ";
                    }
                }
            }
        }
        public override string Message
        {
            get 
            {
                // With no excerpt, Message is the base message followed by a bare newline.
                return base.Message + Environment.NewLine + (!string.IsNullOrEmpty(this.m_InvalidObject) ? "Invalid object: " + Environment.NewLine + this.m_InvalidObject : string.Empty);
            }
        }
    }
}
