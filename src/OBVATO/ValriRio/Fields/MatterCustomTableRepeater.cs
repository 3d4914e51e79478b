/*
 * Steps through the rows of one named custom table in a matter's custom metadata, loading each row
 * into the field loader. InitRepeater finds the table once and caches its rows, NextRepeatRecord
 * loads them in order and reloads MCT when done, and GetRepeaterData describes each row by its
 * index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Types;
using OBVATO.Core.MetaData;
using OBVATO.Core.Tools.Extensions;

namespace OBVATO.ValriRio.Fields
{
    public class MatterCustomTableRepeater : IFieldRepeater
    {
        public MatterCustomTableRepeater(IFieldLoader loader)
        {
            this.m_Loader = loader as FieldLoader90;
        }

        int m_currentIndex;
        List<CustomMatterMetaDataTableRow> ResultList;
        private string m_TableKey;

        private FieldLoader90 m_Loader { get; set; }

        public int InitRepeater(string repeatType, string name = "")
        {
            // repeatType is the table key, matched against the table keys without regard to letter
            // case.
            m_TableKey = repeatType;
            if (this.ResultList == null && m_Loader.MatterRef != null)
            {
                ResultList = new List<CustomMatterMetaDataTableRow>();
                var matterRef = m_Loader.MatterRef;
                if (matterRef.CustomMetaData != null && matterRef.CustomMetaData.Tables != null)
                {
                    var table = matterRef.CustomMetaData.Tables.FirstOrDefault(x => m_TableKey.Equals(x.Key, StringComparison.OrdinalIgnoreCase));
                    if (table != null)
                    {
                        // The table's own row list is held, not a copy.
                        ResultList = table.Rows;
                    }
                }
                // A missing table, or one with no rows, clears the MCT value by loading null.
                if (ResultList.Count == 0) {  m_Loader.LoadValueMCT(null); }
            }
            m_currentIndex = 0;
            return this.ResultList != null ? this.ResultList.Count : 0;
        }

        public bool NextRepeatRecord(bool isNextField = false)
        {
            bool res = false;
            if (ResultList != null)
            {
                if (m_currentIndex < ResultList.Count)
                {
                    var resData = ResultList[m_currentIndex++];
                    m_Loader.LoadValueMCT(resData);
                    res = true;
                }
                else
                {
                    // Past the last row, MCT is reloaded by the loader in place of the row loaded
                    // here.
                    m_Loader.ReloadValue("MCT");
                }
            }
            return res;
        }

        public IEnumerable<FusionRepeaterData> GetRepeaterData()
        {
            List<FusionRepeaterData> res = new List<FusionRepeaterData>();
            if (ResultList != null)
            {
                var matter = this.m_Loader.MatterRef;
                for (int i = 0; i < ResultList.Count; i++)
                {
                    FusionRepeaterData mpre = new FusionRepeaterData { DataGroups = new List<FusionRepeaterGroup>() };
                    // The group code joins the prefix and the table key, e.g. key "Shares" gives
                    // "MCT-Shares"; the matter's class id and id locate it, and MetaDataIndexes is
                    // the row position.
                    mpre.DataGroups.Add(new FusionRepeaterGroup
                    {
                        GroupCode = new[] { "MCT-" + m_TableKey },
                        ObjectClassId = matter.ClassId, 
                        ObjectId = matter.Id,
                        MetaDataIndexes = new[] { i }
                    });
                    res.Add(mpre);
                }
            }
            return res;
        }
    }
}
