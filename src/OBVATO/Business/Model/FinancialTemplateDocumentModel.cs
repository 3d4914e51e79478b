/*
 * Wraps either a report template or a content item as one uniform document row with an id, a type
 * label and a display name. The constructor used records which of the two source types it came
 * from, and that type drives IsContentBase and UIId.
 */
using System;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.Model
{
    public class FinancialTemplateDocumentModel : JCBaseModel
    {
        private int m_DocumentId;
        private Type m_DocClassType;
        private string m_DocumentType;
        private string m_DocumentName;

        public FinancialTemplateDocumentModel(ReportTemplate tmpl)
        {
            m_DocClassType = typeof(ReportTemplate);
            m_DocumentId = tmpl.Id;
            m_DocumentType = ModelStrings.TxtReport;
            m_DocumentName = tmpl.Name.Value;
        }
        public FinancialTemplateDocumentModel(ContentBase content)
        {
            m_DocClassType = typeof(ContentBase);
            m_DocumentId = content.Id;
            m_DocumentType = content.ElemType.GetEnumDescription();
            m_DocumentName = content.DisplayName;
        }

        /// <summary>
        /// Prefixes the id with the full source type name, so a report template and a content item
        /// that share id 12 still get different keys.
        /// </summary>
        public string UIId => m_DocClassType.ToString() + DocumentId.ToString();

        public int DocumentId => m_DocumentId;

        public bool IsContentBase => m_DocClassType == typeof(ContentBase);
        public string DocumentType => m_DocumentType;

        public string DocumentName => m_DocumentName;
    }
}
