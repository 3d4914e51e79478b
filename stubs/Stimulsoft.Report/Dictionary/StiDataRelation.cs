// Stand-in for Stimulsoft.Report.Dictionary.StiDataRelation and its collection (Stimulsoft reporting, not
// served): a named link from a parent data source to a child data source.
using System.Collections.ObjectModel;
using System.Linq;

namespace Stimulsoft.Report.Dictionary
{
    public class StiDataRelation
    {
        public StiDataRelation(string name, StiDataSource parentSource, StiDataSource childSource)
        {
            Name = name;
            ParentSource = parentSource;
            ChildSource = childSource;
        }

        public string Name { get; set; }

        public StiDataSource ParentSource { get; set; }

        public StiDataSource ChildSource { get; set; }
    }

    public class StiDataRelationsCollection : Collection<StiDataRelation>
    {
        public StiDataRelation this[string name]
        {
            get { return this.FirstOrDefault(x => x.Name == name); }
        }
    }
}
