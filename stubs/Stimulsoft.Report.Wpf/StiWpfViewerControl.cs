// Stand-in for Stimulsoft.Report.Viewer.StiWpfViewerControl (Stimulsoft's WPF report viewer, not served). The
// real viewer draws the report's laid-out pages; this one shows what the report rendered: its name and one
// read-only grid per data source.
using System.Windows;
using System.Windows.Controls;

namespace Stimulsoft.Report.Viewer
{
    public enum StiPageViewMode
    {
        SinglePage,
        Continuous,
        MultiplePages,
    }

    public class StiWpfViewerControl : ContentControl
    {
        private StiReport m_Report;

        public bool ShowMainToolBar { get; set; } = true;

        public bool ShowStatusBar { get; set; } = true;

        public bool ShowBookmarks { get; set; } = true;

        public StiPageViewMode PageViewMode { get; set; } = StiPageViewMode.SinglePage;

        public StiReport Report
        {
            get { return m_Report; }
            set
            {
                m_Report = value;
                ShowReport();
            }
        }

        /// <summary>Shows the report again, after the report was replaced or rendered anew.</summary>
        public void ReplaceOldReport()
        {
            ShowReport();
        }

        public void Refresh()
        {
            ShowReport();
        }

        /// <summary>A double-clicked row is a click on a component named after its table, whose drill-down
        /// parameters are the row's columns and values.</summary>
        private void Grid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var grid = (DataGrid)sender;
            if (m_Report == null || !(grid.SelectedItem is System.Data.DataRowView row))
                return;
            var component = new Stimulsoft.Report.Components.StiComponent { Name = (string)grid.Tag };
            foreach (System.Data.DataColumn column in row.Row.Table.Columns)
                component.DrillDownParameters[column.ColumnName] = row[column.ColumnName];
            m_Report.InvokeClick(component, e);
        }

        private void ShowReport()
        {
            if (m_Report == null)
            {
                Content = null;
                return;
            }
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock { Text = m_Report.ReportName, FontWeight = FontWeights.Bold, Margin = new Thickness(4) });
            if (m_Report.IsRendered)
            {
                foreach (var table in m_Report.RenderedTables)
                {
                    panel.Children.Add(new TextBlock { Text = table.TableName, Margin = new Thickness(4, 8, 4, 2) });
                    var grid = new DataGrid { ItemsSource = table.DefaultView, IsReadOnly = true, AutoGenerateColumns = true, Tag = table.TableName };
                    grid.MouseDoubleClick += Grid_MouseDoubleClick;
                    panel.Children.Add(grid);
                }
            }
            // Continuous mode scrolls through everything at once; the other modes show it the same way here.
            Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        }
    }
}
