using Microsoft.Office.Core;
using OBVATO.Office.Addin;

namespace OBVATO.Office.AddIn.Excel.Web
{
    /// <summary>
    /// The Excel add-in as Office loads it (Office, the host program, is not rebuilt): Office creates it
    /// with its Excel application, then asks it once for its ribbon, the add-in's tab, whose document
    /// management works on that application's documents.
    /// </summary>
    public class ThisAddIn
    {
        private AddinWebInformations m_AddinInfo;

        public ThisAddIn(Microsoft.Office.Interop.Excel.Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
        }

        /// <summary>
        /// The Excel application that loaded the add-in.
        /// </summary>
        internal Microsoft.Office.Interop.Excel.Application Application { get; private set; }

        public IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            if (m_AddinInfo == null)
            {
                m_AddinInfo = new AddinWebInformations();
                WebExcelRibbon ribbon = new WebExcelRibbon { Context = m_AddinInfo };
                ribbon.DocumentManagement = new WebExcelDocumentManagement(m_AddinInfo);
                m_AddinInfo.AddinRibbon = ribbon;
            }
            return m_AddinInfo.AddinRibbon;
        }
    }
}
