/*
 * Hosts a Stimulsoft WPF report viewer, declared in this control's XAML, inside a JCCoreControl
 * and exposes that viewer instance to other code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Stimulsoft.Report;
using Stimulsoft.Report.Viewer;
using OBVATO.Core.UI;

namespace OBVATO.Reporting.UI
{
    public partial class JCReportingControl : JCCoreControl
    {
        public JCReportingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Holds the XAML element only after InitializeComponent has run in the constructor.
        /// </summary>
        public StiWpfViewerControl StiWpfViewer => viewerControl;

        /// <summary>
        /// As a preview (tunnelling) handler, it sees keys before the viewer's inner controls do.
        /// </summary>
        private void viewerControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F5)
            {
                // The F5 is pressed
            }
        }
    }
}
