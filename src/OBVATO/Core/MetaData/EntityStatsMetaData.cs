/*
 * Holds usage counts for an entity: a login count, open and closed matter counts, per-actor access
 * entries and per-type matter entries. The two list properties are built empty on first read, so
 * readers never get null from them. MatterStats and AccessStats are plain records with no
 * notifications.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.MetaData
{
    public class EntityStatsMetaData : BaseMetaData
    {
        private int m_NbLogin;
        public int NbLogin { get { return m_NbLogin; } set { if (m_NbLogin != value) { m_NbLogin = value; NotifyPropertyChanged("NbLogin"); } } }

        /// <summary>
        /// Replacing the list raises AccessLogs, but adding or removing entries does not, since
        /// List&lt;T&gt; has no change events. After a null is assigned, the next read replaces it
        /// with a new empty list.
        /// </summary>
        private List<AccessStats> m_AccessLogs;
        public List<AccessStats> AccessLogs { get { if (m_AccessLogs == null) { m_AccessLogs = new List<AccessStats>(); } return m_AccessLogs; } set { if (m_AccessLogs != value) { m_AccessLogs = value; NotifyPropertyChanged("AccessLogs"); } } }

        private int m_NbMatterOpen;
        public int NbMatterOpen { get { return m_NbMatterOpen; } set { if (m_NbMatterOpen != value) { m_NbMatterOpen = value; NotifyPropertyChanged("NbMatterOpen"); } } }

        private int m_NbMatterClosed;
        public int NbMatterClosed { get { return m_NbMatterClosed; } set { if (m_NbMatterClosed != value) { m_NbMatterClosed = value; NotifyPropertyChanged("NbMatterClosed"); } } }

        private List<MatterStats> m_Matters;
        public List<MatterStats> Matters { get { if (m_Matters == null) { m_Matters = new List<MatterStats>(); } return m_Matters; } set { if (m_Matters != value) { m_Matters = value; NotifyPropertyChanged("Matters"); } } }

        
    }

    public class MatterStats
    {
        public string MatterType { get; set; }
        public int Count { get; set; }
        public int Max { get; set; }

          
    }

    public class AccessStats
    {
        
        public string ActorName { get; set; }
        public DateTime? LastAccess { get; set; }
         
    }
}
