/*
 * Extends the matter-type metadata with a form group, selected classification ids, an approving
 * actor, two descriptions and appointment actor contact details. The obsolete MatterForms
 * collection is created lazily, and both its Changed and CollectionItemModified events are routed
 * to a MatterForms property change on this object. ToNote is overridden to return an empty string.
 * A factory registers construction of empty instances.
 */
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.MetaData
{
    public class MatterMultipleFormsBaseMetaData : MatterTypeBaseMetaData
    {
        private int m_FormGroupId;
        /// <summary>
        /// An int with no null state, so an unset form group reads as 0.
        /// </summary>
        public int FormGroupId
        {
            get { return m_FormGroupId; }
            set
            {
                if (m_FormGroupId != value)
                {
                    m_FormGroupId = value;
                    NotifyPropertyChanged("FormGroupId");
                }
            }
        }

        private int[] m_SelectedClassifications;
        public int[] SelectedClassifications
        {
            get { return m_SelectedClassifications; }
            set
            {
                // Arrays are compared by reference. Assigning a new array with the same ids raises
                // SelectedClassifications, while editing elements of the stored array raises
                // nothing.
                if (m_SelectedClassifications != value)
                {
                    m_SelectedClassifications = value;
                    NotifyPropertyChanged("SelectedClassifications");
                }
            }
        }

        private int m_ApprovingActorId;
        public int ApprovingActorId
        {
            get { return m_ApprovingActorId; }
            set
            {
                if (m_ApprovingActorId != value)
                {
                    m_ApprovingActorId = value;
                    NotifyPropertyChanged("ApprovingActorId");
                }
            }
        }

        private string m_SubmittedMatterDescription;
        public string SubmittedMatterDescription
        {
            get { return m_SubmittedMatterDescription; }
            set
            {
                if (m_SubmittedMatterDescription != value)
                {
                    m_SubmittedMatterDescription = value;
                    NotifyPropertyChanged("SubmittedMatterDescription");
                }
            }
        }

        private string m_MatterManageDescription;
        public string MatterManageDescription
        {
            get { return m_MatterManageDescription; }
            set
            {
                if (m_MatterManageDescription != value)
                {
                    m_MatterManageDescription = value;
                    NotifyPropertyChanged("MatterManageDescription");
                }
            }
        }
        /// <summary>
        /// Backs MatterForms and is subscribed to from both the getter and the setter, so every
        /// collection stored here carries both handlers.
        /// </summary>
        private ObservableItemCollection<MatterFormBaseMetaData> m_MatterForms;

        /// <summary>
        /// Obsolete only makes the compiler warn at each use; the collection still works and still
        /// raises notifications.
        /// </summary>
        [Obsolete]
        public ObservableItemCollection<MatterFormBaseMetaData> MatterForms
        {
            get
            {
                // Creating the collection on first read also subscribes both events, so a
                // collection reached through the getter is already wired even if the setter never
                // ran. Creating it raises no notification.
                if (m_MatterForms == null)
                {
                    this.m_MatterForms = new ObservableItemCollection<MatterFormBaseMetaData>();
                    m_MatterForms.Changed += m_FormAnswers_Changed;
                    m_MatterForms.CollectionItemModified += m_MatterForms_CollectionItemModified;
                }
                return m_MatterForms;
            }
            set
            {
                if (m_MatterForms != value)
                {
                    // Both handlers are detached from the old collection before the swap. Leaving
                    // either one attached would keep routing that collection's events here after
                    // it was replaced.
                    if (m_MatterForms != null)
                    {
                        m_MatterForms.Changed -= m_FormAnswers_Changed;
                        m_MatterForms.CollectionItemModified -= m_MatterForms_CollectionItemModified;
                    }

                    m_MatterForms = value;

                    // Assigning null leaves no collection and no handlers; the next read then
                    // creates and wires a fresh empty one.
                    if (m_MatterForms != null)
                    {
                        m_MatterForms.Changed += m_FormAnswers_Changed;
                        m_MatterForms.CollectionItemModified += m_MatterForms_CollectionItemModified;
                    }

                    NotifyPropertyChanged("MatterForms");
                }
            }
        }

        /// <summary>
        /// Reports an item modification as a change of the whole MatterForms property, without
        /// saying which item changed.
        /// </summary>
        void m_MatterForms_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            NotifyPropertyChanged("MatterForms");
        }

        /// <summary>
        /// Structural changes and item modifications end in the same single MatterForms
        /// notification, so listeners cannot tell them apart.
        /// </summary>
        void m_FormAnswers_Changed(object sender, EventArgs e)
        {
            NotifyPropertyChanged("MatterForms");
        }

        /// <summary>
        /// Replaces the base result with an empty string, so this type, and any subclass that does
        /// not override ToNote again, adds no note text.
        /// </summary>
        public override string ToNote()
        {
            return string.Empty;
        }


        /// <summary>
        /// Defaults to 0 when unset; the name, email and phone strings below are stored as given,
        /// with no trimming or format checks.
        /// </summary>
        private int m_AppointmentActorId;
        public int AppointmentActorId
        {
            get { return m_AppointmentActorId; }
            set
            {
                if (m_AppointmentActorId != value)
                {
                    m_AppointmentActorId = value;
                    NotifyPropertyChanged("AppointmentActorId");
                }
            }
        }


        private string m_AppointmentActorFirstName;
        public string AppointmentActorFirstName
        {
            get { return m_AppointmentActorFirstName; }
            set
            {
                if (m_AppointmentActorFirstName != value)
                {
                    m_AppointmentActorFirstName = value;
                    NotifyPropertyChanged("AppointmentActorFirstName");
                }
            }
        }

        private string m_AppointmentActorLastName;
        public string AppointmentActorLastName
        {
            get { return m_AppointmentActorLastName; }
            set
            {
                if (m_AppointmentActorLastName != value)
                {
                    m_AppointmentActorLastName = value;
                    NotifyPropertyChanged("AppointmentActorLastName");
                }
            }
        }

        private string m_AppointmentActorEmail;
        public string AppointmentActorEmail
        {
            get { return m_AppointmentActorEmail; }
            set
            {
                if (m_AppointmentActorEmail != value)
                {
                    m_AppointmentActorEmail = value;
                    NotifyPropertyChanged("AppointmentActorEmail");
                }
            }
        }

        private string m_AppointmentActorPhone;
        public string AppointmentActorPhone
        {
            get { return m_AppointmentActorPhone; }
            set
            {
                if (m_AppointmentActorPhone != value)
                {
                    m_AppointmentActorPhone = value;
                    NotifyPropertyChanged("AppointmentActorPhone");
                }
            }
        }
    }

    public class MatterFormsBaseMetaDataFactory : MetaDataFactoryRegister<MatterMultipleFormsBaseMetaData>
    {

        public MatterFormsBaseMetaDataFactory()
            : base(() => new MatterMultipleFormsBaseMetaData())
        {
        }
    }
}
