/*
 * Code-behind for a JCCoreControl view that loads its XAML layout when constructed and keeps a
 * named logger created on demand.
 */
using System.Windows.Controls;

using OBVATO.Core.UI;
using OBVATO.Utilities.Logging;

namespace OBVATO.Business.UI
{
    public partial class WebDocPaperControl : JCCoreControl
    {
        private Logger m_logger;

        public WebDocPaperControl()
        {
            InitializeComponent();
        }

        private Logger Log
        {
            get
            {
                // Log asks for the logger only while m_logger is still null, so the lookup happens
                // once and the result is reused.
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("WebDocPaperControl");
                }

                return m_logger;
            }
        }
    }
}
