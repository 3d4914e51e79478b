// Stand-in for Stimulsoft.Report.Components.StiPage and its collection (Stimulsoft reporting, not served).
// A disabled page is left out of rendering and export.
using System.Collections.ObjectModel;

namespace Stimulsoft.Report.Components
{
    public class StiPage : StiComponent
    {
        private readonly StiMargins m_Margins = new StiMargins();

        public StiPage(string name)
        {
            Name = name;
        }

        /// <summary>Page margins, in the report's units.</summary>
        public StiMargins Margins
        {
            get { return m_Margins; }
        }
    }

    public class StiMargins
    {
        public double Left { get; set; }

        public double Right { get; set; }

        public double Top { get; set; }

        public double Bottom { get; set; }
    }

    public class StiPagesCollection : Collection<StiPage>
    {
    }
}
