using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Electronic-billing (LEDES) settings of a client: the tracker and the id the client has in
    /// it, kept in the client's LEDES data (created with the client's metadata on first read);
    /// the client's matters take them (LEDESMatterModel).
    /// </summary>
    public class LEDESClientModel : JCBaseModel
    {
        private readonly Context m_Context;
        private readonly ClientBO m_Client;
        private LEDESParamsMetaData m_Data;

        public LEDESClientModel(Context context, ClientBO client)
        {
            m_Context = context;
            m_Client = client;
        }

        public LEDESParamsMetaData Data
        {
            get
            {
                if (m_Data == null && m_Client != null)
                {
                    m_Data = m_Client.MetaDataCollection.Select(x => x.MetaDataObject).OfType<LEDESParamsMetaData>().FirstOrDefault();
                    if (m_Data == null)
                    {
                        // Added to the client's metadata, saved with the client.
                        m_Data = new LEDESParamsMetaData();
                        var metaData = new MetaData(m_Context) { MetaDataObject = m_Data };
                        m_Client.MetaDataCollection.Add(metaData);
                    }
                }
                return m_Data;
            }
        }

        public string Tracker
        {
            get { return Data != null ? Data.Tracker : string.Empty; }
            set
            {
                if (Data != null && Data.Tracker != value)
                {
                    Data.Tracker = value;
                    NotifyPropertyChanged(nameof(Tracker));
                }
            }
        }

        /// <summary>
        /// The id of the client in the tracker.
        /// </summary>
        public string TrackedID
        {
            get { return Data != null ? Data.TrackedID : string.Empty; }
            set
            {
                if (Data != null && Data.TrackedID != value)
                {
                    Data.TrackedID = value;
                    NotifyPropertyChanged(nameof(TrackedID));
                }
            }
        }

        public bool GenerateFile
        {
            get { return Data != null && Data.GenerateFile; }
            set
            {
                if (Data != null && Data.GenerateFile != value)
                {
                    Data.GenerateFile = value;
                    NotifyPropertyChanged(nameof(GenerateFile));
                }
            }
        }
    }
}
