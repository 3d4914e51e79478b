/*
 * Code-behind for a JCCoreControl view that, once loaded, moves keyboard focus to its FirstFocus
 * element with all of its content selected; it also keeps a named logger created on demand.
 */
using System.Windows;

using OBVATO.Core.UI;
using OBVATO.Utilities.Logging;

namespace OBVATO.Business.UI
{
    public partial class WebJaltetroDocSaveAsControl : JCCoreControl
    {
        private Logger m_logger;

        public WebJaltetroDocSaveAsControl()
        {
            InitializeComponent();
        }

        private void JCCoreControl_Loaded(object sender, RoutedEventArgs e)
        {
            // This runs from the Loaded event because a WPF element can only take keyboard focus
            // once it is part of the live visual tree.
            FirstFocus.Focus();
            FirstFocus.SelectAll();
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    // The logger is fetched on the first read of Log and cached in m_logger for
                    // later reads.
                    m_logger = Logger.GetLogger("WebJaltetroDocSaveAsControl");
                }

                return m_logger;
            }
        }
    }
}
