// Stand-in for Stimulsoft.Report.Dictionary.StiDataColumn and its collection (Stimulsoft reporting, not served).
using System;
using System.Collections.ObjectModel;

namespace Stimulsoft.Report.Dictionary
{
    public class StiDataColumn
    {
        public StiDataColumn(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; set; }

        /// <summary>The type the report reads the column as; a DateTime? column shows an empty cell for no date.</summary>
        public Type Type { get; set; }
    }

    public class StiDataColumnsCollection : Collection<StiDataColumn>
    {
    }
}
