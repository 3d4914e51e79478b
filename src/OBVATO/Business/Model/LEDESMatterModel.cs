/*
 * Exposes a matter's LEDES parameters for binding. Data finds the LEDESParamsMetaData attached to
 * the matter, or creates and attaches one. While doing so it reads the client's LEDES data to fill
 * the tracker name and the client's tracked ID. Setting Matter clears Data, so the next read
 * rebuilds it from the new matter. The other properties read and write through Data and raise
 * change notifications. MatterTrackedId stores only an ID that differs from the client's, so an
 * empty stored value means the client's ID is inherited.
 */
using OBVATO.Utilities;
using OBVATO.Core.DataObjects;
using OBVATO.Core.PubSub;
using System.Collections.ObjectModel;
using System.Linq;
using System;
using OBVATO.Core.MetaData;
using OBVATO.Core.BusinessTools;
using System.Collections.Generic;

namespace OBVATO.Business.Model
{
    public class LEDESMatterModel : JCBaseModel
    {
        private Matter m_Matter;
        private LEDESParamsMetaData m_Data;
        private string m_TrackerName;
        private ObservableCollection<Tuple<int, string>> m_AvailableMappings;
        private Context m_Context;
        private string m_ClientTrackedId;

        public LEDESMatterModel(Context context, Matter matter)
        {
            m_Context = context;
            // Goes through the setter, so Data starts cleared and is built on first read.
            Matter = matter;
        }

        public Matter Matter
        {
            get
            {
                return m_Matter;
            }
            set
            {
                if (m_Matter != value)
                {
                    m_Matter = value;
                    // Only the cached data is dropped; the tracker name and client tracked ID are
                    // overwritten only when the next lookup finds valid client values.
                    Data = null;
                    NotifyPropertyChanged("Matter");
                }
            }
        }

        public LEDESParamsMetaData Data
        {
            get
            {
                // The lookup runs only while nothing is cached and a matter is set; otherwise the
                // cached instance is returned as is.
                if (m_Data == null && Matter != null)
                {
                    // Find the data attached to the client
                    MetaData clientMetaData = null;
                    LEDESParamsMetaData clientData = null;
                    var intervenor = BTIntervenor.GetClient(Matter);
                    if (intervenor != null)
                    {
                        var client = BTActor.GetClientBO(intervenor.Actor, false);
                        if (client != null)
                        {
                            clientMetaData = client.MetaDataCollection.Where(x => x.MetaDataObject is LEDESParamsMetaData).FirstOrDefault();
                            if (clientMetaData != null)
                                clientData = clientMetaData.MetaDataObject as LEDESParamsMetaData;
                            // Tracker and client tracked ID are taken only when the tracker is
                            // non-empty and is one of the tracker names known in this context.
                            if (clientData != null && !string.IsNullOrEmpty(clientData.Tracker) && BTLEDES.GetTrackerNames(m_Context).Contains(clientData.Tracker))
                            {
                                m_TrackerName = clientData.Tracker;
                                m_ClientTrackedId = clientData.TrackedID;
                            }
                        }
                    }

                    // Search for existing data instance
                    m_Data = Matter.MetaDataCollection.Select(x => x.MetaDataObject).OfType<LEDESParamsMetaData>().FirstOrDefault();
                    // In the date check below, a missing matter date counts as now and a missing
                    // client date as DateTime.MaxValue, so undated client data never has its
                    // GenerateFile copied.
                    if(m_Data == null)
                    {
                        // Create new instance
                        m_Data = new LEDESParamsMetaData();

                        // Copying some parameters from client's LEDES data to the new LEDES data
                        if (clientMetaData != null && clientData != null)
                        {
                            // Copy from client only if the matter is newer than the client's LEDES
                            if (Matter.CreatedOn.GetValueOrDefault(DateTime.Now) > clientMetaData.CreatedOn.GetValueOrDefault(DateTime.MaxValue))
                                m_Data.GenerateFile = clientData.GenerateFile;
                        }

                        // The dirty flag is captured before the metadata is attached and restored
                        // afterwards, so a plain read of Data leaves the matter's dirty state as
                        // it was.
                        var matterDirty = Matter.IsDirty;
                        var metaData = new MetaData(m_Context);
                        metaData.MetaDataObject = m_Data;
                        Matter.MetaDataCollection.Add(metaData);
                        // Only a stored matter (Id above 0) gets the metadata linked and saved at
                        // once; for a new matter it stays unsaved in the collection.
                        if (Matter.Id > 0)
                        {
                            metaData.ObjectId = Matter.Id;
                            metaData.ObjectClassId = Matter.ClassId;
                            Matter.MetaDataCollection.Save();
                        }
                        
                        Matter.IsDirty = matterDirty;
                        if (!matterDirty)
                        {
                            // When the matter was clean, its tracker is also reset so the new
                            // metadata does not show as a pending change.
                            Matter.Tracker.IsDirty = false;
                        }
                    }
                }
                return m_Data;
            }
            // Used by the Matter setter to clear the cache; a notification is raised only when the
            // value changes.
            private set
            {
                if (m_Data != value)
                {
                    m_Data = value;
                    NotifyPropertyChanged("Data");
                }
            }
        }

        public string TrackerName
        {
            get
            {
                // Reading Data first triggers the lookup that fills m_TrackerName, so this order
                // matters on first access.
                if (Data != null && !string.IsNullOrEmpty(m_TrackerName))
                    return m_TrackerName;
                else
                    return "";
            }
            private set
            {
                if(m_TrackerName != value)
                {
                    m_TrackerName = value;
                    NotifyPropertyChanged("TrackerName");
                }
            }
        }

        public ObservableCollection<Tuple<int, string>> AvailableMappings
        {
            get
            {
                // Loaded once and limited to MultiToMulti mappings.
                if (m_AvailableMappings == null)
                {
                    ActivityCodeMappingCollection mappings = new ActivityCodeMappingCollection(m_Context);
                    mappings.Load();
                    var mappingsMulti = mappings.Where(x => x.RelationType == ActivityCodeMappingType.MultiToMulti);
                    m_AvailableMappings = new ObservableCollection<Tuple<int, string>>(mappingsMulti.Select(x => new Tuple<int, string>(x.Id, x.Name)));
                }
                return m_AvailableMappings;
            }
        }

        public Tuple<int, string> SelectedMappingTuple
        {
            get
            {
                // A null or 0 MappingId means no selection; null is also returned when the id is
                // not among the available mappings.
                if (Data.MappingId.GetValueOrDefault() > 0)
                {
                    var item = AvailableMappings.FirstOrDefault(x => x.Item1 == Data.MappingId);
                    return item;
                }
                else
                    return null;
            }
            set
            {
                // A null value is ignored, so this setter cannot clear a selection.
                if (value != null)
                {
                    Data.MappingId = value.Item1;
                    NotifyPropertyChanged("SelectedMappingTuple");
                    NotifyPropertyChanged("SelectedMappingName");
                }
            }
        }

        public string SelectedMappingName
        {
            get
            {
                Tuple<int, string> selected = SelectedMappingTuple;
                if (selected != null)
                    return selected.Item2;
                else
                    return "";
            }
        }

        public bool GenerateFile
        {
            get
            {
                return Data.GenerateFile;
            }
            set
            {
                if(Data.GenerateFile != value)
                {
                    Data.GenerateFile = value;
                    NotifyPropertyChanged("GenerateFile");
                }
            }
        }

        /// <summary>
        /// The tracked ID coming from the client
        /// </summary>
        public string ClientTrackedId
        {
            get
            {
                return m_ClientTrackedId;
            }
            set
            {
                // Also set by the Data lookup, which writes the field directly and raises no
                // notification.
                if (m_ClientTrackedId != value)
                {
                    m_ClientTrackedId = value;
                    NotifyPropertyChanged("ClientTrackedId");
                }
            }
        }

        public string MatterTrackedId
        {
            get
            {
                string tracked = "";
                if (Data != null)
                    tracked = Data.TrackedID;
                // With nothing stored and client ID "C1", this returns "C1"; a stored "M7" returns
                // "M7".
                return string.IsNullOrEmpty(tracked) ? ClientTrackedId : tracked;
            }
            set
            {
                if (Data != null)
                {
                    var newValue = value;
                    // Setting "C1" while the client's ID is "C1" stores "", so the matter inherits
                    // again; setting "M7" stores "M7".
                    if (string.IsNullOrEmpty(newValue) || newValue == ClientTrackedId)
                        newValue = "";
                    if (Data.TrackedID != newValue)
                        Data.TrackedID = newValue;
                    // Both notifications are raised even when nothing changed, because
                    // InheritTrackedId is derived from this value.
                    NotifyPropertyChanged("MatterTrackedId");
                    NotifyPropertyChanged("InheritTrackedId");
                }
            }
        }

        public bool InheritTrackedId
        {
            get
            {
                // True whenever no ID is stored on the matter, since MatterTrackedId then falls
                // back to the client's ID.
                return MatterTrackedId == ClientTrackedId;
            }
        }

    }
}
