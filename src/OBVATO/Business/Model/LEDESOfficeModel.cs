using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Electronic-billing (LEDES) settings of an office for one tracker: the id the office has in
    /// that tracker, kept in the office's LEDES data of that tracker (created with the office's
    /// metadata on first read).
    /// </summary>
    public class LEDESOfficeModel : JCBaseModel
    {
        private readonly Context m_Context;
        private readonly InfoBureau m_InfoBureau;
        private readonly string m_TrackerName;
        private LEDESParamsMetaData m_Data;

        public LEDESOfficeModel(Context context, InfoBureau infoBureau, string trackerName)
        {
            m_Context = context;
            m_InfoBureau = infoBureau;
            m_TrackerName = trackerName;
        }

        public string TrackerName
        {
            get { return m_TrackerName; }
        }

        public LEDESParamsMetaData Data
        {
            get
            {
                if (m_Data == null && m_InfoBureau != null)
                {
                    m_Data = m_InfoBureau.MetaDataCollection.Select(x => x.MetaDataObject).OfType<LEDESParamsMetaData>().FirstOrDefault(x => x.Tracker == m_TrackerName);
                    if (m_Data == null)
                    {
                        // Added to the office's metadata, saved with the office.
                        m_Data = new LEDESParamsMetaData { Tracker = m_TrackerName };
                        var metaData = new MetaData(m_Context) { MetaDataObject = m_Data };
                        m_InfoBureau.MetaDataCollection.Add(metaData);
                    }
                }
                return m_Data;
            }
        }

        /// <summary>
        /// The id of the office in the tracker.
        /// </summary>
        public string TrackedOfficeID
        {
            get { return Data != null ? Data.TrackedOfficeID : string.Empty; }
            set
            {
                if (Data != null && Data.TrackedOfficeID != value)
                {
                    Data.TrackedOfficeID = value;
                    NotifyPropertyChanged(nameof(TrackedOfficeID));
                }
            }
        }
    }
}
