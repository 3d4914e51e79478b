/*
 * Wraps one CorpoActor so a view can bind to both the record and the function choices that fit its
 * title. Those choices are fetched lazily from BTCorpoActor using the record's TitleRef and
 * Context, then cached. The cache is dropped with a FunctionList change notice whenever the
 * wrapped record is replaced or its TitleRef changes, so bindings fetch the list again.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.ComponentModel;

namespace OBVATO.Business.UI {
    public class CorpoActorWrapper : JCBaseModel {

        #region Private attributes

        private IEnumerable<ClassificationItem> m_FunctionList;
        private CorpoActor m_Data;

        #endregion

        #region Constructors

        public CorpoActorWrapper(CorpoActor data) {
            Data = data;
        }

        #endregion

        #region Proprieties

        public IEnumerable<ClassificationItem> FunctionList {
            get {
                if (m_FunctionList == null) {
                    // Runs on the first read after the cache was cleared and requires Data to be
                    // non-null, although the setter accepts null.
                    m_FunctionList = BTCorpoActor.GetFunctionList(Data.TitleRef, Data.Context);
                }
                return m_FunctionList;
            }
        }

        public CorpoActor Data {
            get { return m_Data;}
            set {
                if (m_Data != value) {
                    if (m_Data != null) {
                        // The weak event manager filters on "TitleRef", so only that property
                        // clears the cache. The handler is taken off the old record before the
                        // switch so that record no longer affects this wrapper.
                        PropertyChangedEventManager.RemoveHandler(m_Data, Data_PropertyChanged, "TitleRef");
                    }
                    m_Data = value;
                    if (m_Data != null) {
                        PropertyChangedEventManager.AddHandler(m_Data, Data_PropertyChanged, "TitleRef");
                    }

                    m_FunctionList = null;
                    NotifyPropertyChanged("Data");
                    NotifyPropertyChanged("FunctionList");
                }
            }
        }

        #endregion

        #region Event handler

        void Data_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            m_FunctionList = null;
            NotifyPropertyChanged("FunctionList");
        }

        #endregion
    }
}
