// Stand-in for Stimulsoft.Report.Dictionary.StiDictionary (Stimulsoft reporting, not served): the registered
// data, the data sources built from it and the report variables.
using System.Collections.Generic;
using System.Data;

namespace Stimulsoft.Report.Dictionary
{
    public class StiDictionary
    {
        private readonly List<DataSet> m_Data = new List<DataSet>();
        private readonly StiDataSourcesCollection m_DataSources = new StiDataSourcesCollection();
        private readonly Dictionary<string, object> m_Variables = new Dictionary<string, object>();
        private readonly StiDataRelationsCollection m_Relations = new StiDataRelationsCollection();

        public StiDataSourcesCollection DataSources
        {
            get { return m_DataSources; }
        }

        /// <summary>Parent and child links between data sources, taken from the registered data.</summary>
        public StiDataRelationsCollection Relations
        {
            get { return m_Relations; }
        }

        public Dictionary<string, object> Variables
        {
            get { return m_Variables; }
        }

        internal void RegData(DataSet data)
        {
            if (data != null && !m_Data.Contains(data))
                m_Data.Add(data);
        }

        internal void Clear()
        {
            m_Data.Clear();
            m_DataSources.Clear();
            m_Relations.Clear();
        }

        /// <summary>
        /// Adds a data source for every registered table, and a relation for every registered relation, that has none yet, so the columns can be read
        /// and retyped before rendering. Existing data sources keep their column types.
        /// </summary>
        public void Synchronize()
        {
            foreach (DataSet data in m_Data)
            {
                foreach (DataTable table in data.Tables)
                {
                    if (m_DataSources[table.TableName] == null)
                        m_DataSources.Add(new StiDataSource(table));
                }
                foreach (DataRelation relation in data.Relations)
                {
                    if (m_Relations[relation.RelationName] == null)
                        m_Relations.Add(new StiDataRelation(relation.RelationName, m_DataSources[relation.ParentTable.TableName], m_DataSources[relation.ChildTable.TableName]));
                }
            }
        }
    }
}
