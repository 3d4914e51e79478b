/*
 * Iterates a fixed array of reference tuples given at construction, exposing the current one
 * through CurrentRef for the caller to read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.Types;

namespace OBVATO.ValriRio.Fields
{
    public class RefsRepeater : IFieldRepeater
    {
        public RefsRepeater(Tuple<int, int, string>[] refs)
        {
            // ToList copies the array, so later changes to it are not seen; a null array throws.
            ResultList = this.ResultList = refs.ToList();
        }

        int m_currentIndex;
        List<Tuple<int, int, string>> ResultList;

        public int InitRepeater(string repeatType, string name = "")
        {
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
                    // CurrentRef keeps the last tuple after the list runs out.
                    CurrentRef = ResultList[m_currentIndex++];
                    res = true;
                }
                else   res = false;
            }
            return res;
        }

        public Tuple<int, int, string> CurrentRef { get; set; }

        public IEnumerable<FusionRepeaterData> GetRepeaterData()
        {
            // Returns null rather than an empty sequence.
            return null;
        }
    }
}
