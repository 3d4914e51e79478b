/*
 * Extends the matter type metadata with a form's identifiers, navigation title, web hooks URL and
 * a collection of answers. This object watches the answers collection: its Changed event re-raises
 * a FormAnswers notification, so listeners here see edits inside the collection as well as its
 * replacement. Each MatterFormAnswer holds one item's answer in several shapes (single text, date,
 * date array, text list, document and intervenor lists) and raises its own notifications. ToNote
 * contributes no text.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;

namespace OBVATO.Core.MetaData
{
    public class MatterFormBaseMetaData : MatterTypeBaseMetaData
    {
        #region Properties

        private string m_GUIDId;
        public string GUIDId { get { return m_GUIDId; } set { if (m_GUIDId != value) { m_GUIDId = value; NotifyPropertyChanged("GUIDId"); } } }

        private string m_NavTitle;
        public string NavTitle { get { return m_NavTitle; } set { if (m_NavTitle != value) { m_NavTitle = value; NotifyPropertyChanged("NavTitle");  } } }

        private int m_MatterFormId;
        public int MatterFormId { get { return m_MatterFormId; } set { if (m_MatterFormId != value) { m_MatterFormId = value; NotifyPropertyChanged("MatterFormId"); } } }

        /// <summary>
        /// FormAnswers is not created on read and stays null until it is assigned.
        /// </summary>
        private ObservableItemCollection<MatterFormAnswer> m_FormAnswers;
        public ObservableItemCollection<MatterFormAnswer> FormAnswers { 
            get { return m_FormAnswers; } 
            // The old collection's handler is removed before the swap, so that collection stops
            // raising FormAnswers here and no longer references this object through the event. The
            // new collection is hooked after assignment, and a null value is accepted with nothing
            // hooked.
            set {
                if(m_FormAnswers != value)
                {
                    if(m_FormAnswers != null)
                    {
                        m_FormAnswers.Changed -= m_FormAnswers_Changed;
                    }
                    m_FormAnswers = value;
                    if (m_FormAnswers != null)
                    {
                        m_FormAnswers.Changed += m_FormAnswers_Changed;
                    }
                    NotifyPropertyChanged("FormAnswers"); 
                } 
            }  
        }

        /// <summary>
        /// Runs on any Changed event of the current collection; which edits raise Changed is
        /// decided by ObservableItemCollection.
        /// </summary>
        private void m_FormAnswers_Changed(object sender, EventArgs e)
        {
     		NotifyPropertyChanged("FormAnswers");
        }

        /// <summary>
        /// Marked Obsolete, as is ApprovingActorId below; both still store their value and notify
        /// like the other properties.
        /// </summary>
        private int[] m_SelectedClassifications;
        [Obsolete]
        public int[] SelectedClassifications
        {
            get { return m_SelectedClassifications; }
            set { if (m_SelectedClassifications != value) { m_SelectedClassifications = value; NotifyPropertyChanged("SelectedClassifications"); } }
        }

        private int m_ApprovingActorId;
        [Obsolete]
        public int ApprovingActorId
        {
            get { return m_ApprovingActorId; }
            set { if (m_ApprovingActorId != value) { m_ApprovingActorId = value; NotifyPropertyChanged("ApprovingActorId"); } }
        }

        private string m_WebHooksUrl;
        public string WebHooksUrl { get { return m_WebHooksUrl; } set { if (m_WebHooksUrl != value) { m_WebHooksUrl = value; NotifyPropertyChanged("WebHooksUrl"); } } }

        #endregion


        #region Method

        /// <summary>
        /// Returns an empty string whatever the form's state, so this type contributes no note
        /// text.
        /// </summary>
        public override string ToNote()
        {
            return String.Empty;
        }

        #endregion

        #region MatterFormAnswer

        /// <summary>
        /// Holds an answer keyed by MatterFormItemLinkId and MatterFormItemId. The class sets no
        /// rule on which answer properties are filled, so several may hold values at once.
        /// </summary>
        public class MatterFormAnswer : JCBaseModel
        {
            #region Properties

            private int m_MatterFormItemLinkId;
            public int MatterFormItemLinkId { get { return m_MatterFormItemLinkId; } set { if (m_MatterFormItemLinkId != value) { m_MatterFormItemLinkId = value; NotifyPropertyChanged("MatterFormItemLinkId"); } } }

            private int m_MatterFormItemId;
            public int MatterFormItemId { get { return m_MatterFormItemId; } set { if (m_MatterFormItemId != value) { m_MatterFormItemId = value; NotifyPropertyChanged("MatterFormItemId"); } } }

            private String m_Answer;
            public String Answer { get { return m_Answer; } set { if (m_Answer != value) { m_Answer = value; NotifyPropertyChanged("Answer"); } } }

            /// <summary>
            /// Null and a date are distinct values, so clearing an answered date to null notifies.
            /// </summary>
            private DateTime? m_DateAnswer;
            public DateTime? DateAnswer 
            { 
                get { return m_DateAnswer; } 
                set { 
                    if (m_DateAnswer != value) { m_DateAnswer = value; 
                        NotifyPropertyChanged("DateAnswer"); } 
                } 
            }

            /// <summary>
            /// Array and list properties compare by reference. Writing into DatesAnswers,
            /// ServiceDocs, Intervenors or MultiAnswer in place raises no notification; only
            /// assigning a different instance does.
            /// </summary>
            private DateTime?[] m_DatesAnswers;
            public DateTime?[] DatesAnswers
            {
                get { return m_DatesAnswers; }
                set
                {
                    if (m_DatesAnswers != value)
                    {
                        m_DatesAnswers = value;
                        NotifyPropertyChanged("DatesAnswers");
                    }
                }
            }
            
            private List<FormDocumentData> m_ServiceDocs;
            public List<FormDocumentData> ServiceDocs { 
                get { return m_ServiceDocs; } 
                set {
                  
                    if (m_ServiceDocs != value) { 
                        m_ServiceDocs = value;
                        NotifyPropertyChanged("ServiceDocs");
                    }
                }
            }
            
            private List<FormIntervenorData> m_Intervenors;
            public List<FormIntervenorData> Intervenors
            {
                get { return m_Intervenors; }
                set { if (m_Intervenors != value) { m_Intervenors = value; NotifyPropertyChanged("Intervenors"); } }
            }

            private List<String> m_MultiAnswer;
            public List<String> MultiAnswer { get { return m_MultiAnswer; } set { 
                    if (m_MultiAnswer != value) { m_MultiAnswer = value; NotifyPropertyChanged("MultiAnswer"); } } }

			#endregion

		}

        #endregion
    }
}
