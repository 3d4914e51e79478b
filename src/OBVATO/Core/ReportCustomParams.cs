/*
 * Holds pairs of strings as parameters on a change-notifying model.
 */
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Core
{
    public class ReportCustomParams : JCBaseModel
    {
        private List<Tuple<string, string>> m_Params;
        public List<Tuple<string, string>> Params
        {
            get
            {
                // The list is created on first read, so Params never returns null, even after null
                // is assigned.
                if (m_Params == null)
                {
                    m_Params = new List<Tuple<string, string>>();
                }

                return m_Params;
            }
            set
            {
                if (m_Params != value)
                {
                    m_Params = value;
                    NotifyPropertyChanged("Params");
                }
            }
        }
    }
}
