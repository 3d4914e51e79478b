using Microsoft.Office.Core;
using OBVATO.Office.Addin;

namespace OBVATO.Office.Addin.PowerPoint.Web
{
    /// <summary>
    /// The PowerPoint add-in as Office loads it (Office, the host program, is not rebuilt): Office creates it
    /// with its PowerPoint application, then asks it once for its ribbon, the add-in's tab, whose document
    /// management works on that application's documents.
    /// </summary>
    public class ThisAddIn
    {
        private AddinWebInformations m_AddinInfo;

        public ThisAddIn(Microsoft.Office.Interop.PowerPoint.Application application)
        {
            Application = application;
            Globals.ThisAddIn = this;
        }

        /// <summary>
        /// The PowerPoint application that loaded the add-in.
        /// </summary>
        internal Microsoft.Office.Interop.PowerPoint.Application Application { get; private set; }

        public IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            if (m_AddinInfo == null)
            {
                m_AddinInfo = new AddinWebInformations();
                WebRibbon ribbon = new WebRibbon { Context = m_AddinInfo };
                ribbon.DocumentManagement = new WebPowerPointDocumentManagement(m_AddinInfo);
                m_AddinInfo.AddinRibbon = ribbon;
            }
            return m_AddinInfo.AddinRibbon;
        }
    }
}
