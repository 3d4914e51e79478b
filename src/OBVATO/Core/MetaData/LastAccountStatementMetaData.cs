/*
 * Records details of the last account statement as metadata: an optional document id, an optional
 * email flag and a string of report data. Each setter notifies under its property name only on a
 * real change.
 */
namespace OBVATO.Core.MetaData
{
    public class LastAccountStatementMetaData : BaseMetaData
    {
        #region Fields
        private int? m_JaltetroDocId;
        /// <summary>
        /// Being a nullable bool, this has three states; null is distinct from false, so changing
        /// null to false still raises a notification.
        /// </summary>
        private bool? m_UseMatterEmail;
        private string m_ReportData;
        #endregion

        #region Properties
        public int? JaltetroDocId
        {
            get
            {
                return m_JaltetroDocId;
            }
            set
            {
                if(m_JaltetroDocId != value)
                {
                    m_JaltetroDocId = value;
                    NotifyPropertyChanged("JaltetroDocId");
                }
            }
        }

        public bool? UseMatterEmail {
            get {
                return m_UseMatterEmail;
            }
            set {
                if (m_UseMatterEmail != value) {
                    m_UseMatterEmail = value;
                    NotifyPropertyChanged("UseMatterEmail");
                }
            }
        }

        public string ReportData {
            get {
                return m_ReportData;
            }
            set {
                if (m_ReportData != value) {
                    m_ReportData = value;
                    NotifyPropertyChanged("ReportData");
                }
            }
        }
        #endregion
    }
}
