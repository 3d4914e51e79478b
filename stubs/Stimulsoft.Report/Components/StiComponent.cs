// Stand-in for Stimulsoft.Report.Components.StiComponent (Stimulsoft reporting, not served): a named part of a
// report template with its drill-down parameters.
using System.Collections.Generic;

namespace Stimulsoft.Report.Components
{
    public class StiComponent
    {
        private readonly Dictionary<string, object> m_DrillDownParameters = new Dictionary<string, object>();

        public string Name { get; set; }

        public bool Enabled { get; set; } = true;

        /// <summary>Name and value pairs handed to the program when the component is clicked.</summary>
        public Dictionary<string, object> DrillDownParameters
        {
            get { return m_DrillDownParameters; }
        }
    }
}
