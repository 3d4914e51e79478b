// Stand-in for the WPF rendering and designer entry points of Stimulsoft.Report.Wpf (not served). Rendering
// with WPF renders as the engine does; the designer is a host program and is not rebuilt: the stand-in opens a
// window that shows the report's data as the viewer does.
using System.Windows;
using Stimulsoft.Report.Viewer;

namespace Stimulsoft.Report
{
    public static class StiReportWpfExtensions
    {
        public static void RenderWithWpf(this StiReport report, bool showProgress = true)
        {
            report.Render(showProgress);
        }

        public static void DesignWithWpf(this StiReport report)
        {
            report.Render(false);
            var window = new Window { Title = report.ReportName, Width = 900, Height = 600 };
            window.Content = new StiWpfViewerControl { Report = report };
            window.Show();
        }
    }
}
