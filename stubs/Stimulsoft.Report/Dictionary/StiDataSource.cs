// Stand-in for Stimulsoft.Report.Dictionary.StiDataSource and its collection (Stimulsoft reporting, not served):
// one registered table of report data with its columns.
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;

namespace Stimulsoft.Report.Dictionary
{
    public class StiDataSource
    {
        private readonly StiDataColumnsCollection m_Columns = new StiDataColumnsCollection();

        public StiDataSource(DataTable table)
        {
            Name = table.TableName;
            Table = table;
            foreach (DataColumn column in table.Columns)
            {
                m_Columns.Add(new StiDataColumn(column.ColumnName, column.DataType));
            }
        }

        public string Name { get; set; }

        public StiDataColumnsCollection Columns
        {
            get { return m_Columns; }
        }

        /// <summary>The registered table the rows are read from.</summary>
        internal DataTable Table { get; private set; }
    }

    public class StiDataSourcesCollection : Collection<StiDataSource>
    {
        public StiDataSource this[string name]
        {
            get { return this.FirstOrDefault(x => x.Name == name); }
        }
    }
}
