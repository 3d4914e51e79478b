using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Types;

namespace OBVATO.ValriRio.Pdf
{
    /// <summary>
    /// Walks the rows of a report, giving each row's values to the loader as its RPT_ fields.
    /// NextRepeatRecord(true) loads the next row ahead of time; a following NextRepeatRecord(false)
    /// then takes that row instead of skipping it. BackRepeatRecord puts the current row back, so
    /// the next NextRepeatRecord(false) gives it again (a row moved to the next page).
    /// </summary>
    public class ReportRepeater : IFieldRepeater
    {
        private readonly IFieldLoader m_Fields;
        private readonly IBaseReport m_Report;
        private int m_Index = -1;
        private bool m_Pending;

        public ReportRepeater(IFieldLoader fields, IBaseReport report)
        {
            m_Fields = fields;
            m_Report = report;
        }

        private int Count
        {
            get { return m_Report != null ? m_Report.Count : 0; }
        }

        public int InitRepeater(string repeatType, string name = "")
        {
            m_Index = -1;
            m_Pending = false;
            return Count;
        }

        public bool NextRepeatRecord(bool isNextField = false)
        {
            if (!isNextField && m_Pending)
            {
                m_Pending = false;
                return m_Index >= 0 && m_Index < Count;
            }

            m_Index++;
            if (m_Index >= Count)
            {
                m_Index = Count;
                m_Pending = false;
                // Past the last row the RPT_ fields are blanked.
                if (m_Fields != null) m_Fields.SetReportValue(new JCAttributeCollection());
                return false;
            }

            if (m_Fields != null) m_Fields.SetReportValue(GetValues(m_Report[m_Index]));
            m_Pending = isNextField;
            return true;
        }

        /// <summary>
        /// The current row was not printed: the next NextRepeatRecord(false) gives it again.
        /// </summary>
        public void BackRepeatRecord()
        {
            if (m_Index >= 0 && m_Index < Count) m_Pending = true;
        }

        public IEnumerable<FusionRepeaterData> GetRepeaterData()
        {
            List<FusionRepeaterData> data = new List<FusionRepeaterData>();
            for (int i = 0; i < Count; i++)
                data.Add(new FusionRepeaterData { DataGroups = new List<FusionRepeaterGroup>() });
            return data;
        }

        private static JCAttributeCollection GetValues(object row)
        {
            BaseReportItem item = row as BaseReportItem;
            if (item != null && item.Attributes != null) return item.Attributes;
            return row as JCAttributeCollection ?? new JCAttributeCollection();
        }
    }
}
