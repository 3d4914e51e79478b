/*
 * Stores a set of unrelated settings on a JCBaseModel: actor and role id lists, filter parameters,
 * extensions, multiple-choice type and texts, folder and classification ids, a button label,
 * repeat limits, and activity and timetable ids. Each setter compares the new value with the
 * stored one and calls NotifyPropertyChanged with the property's name only when they differ.
 * Nothing is validated, computed or cross-checked between properties; the class only holds values
 * and signals changes. Reference-type properties start null, and value-type ones start at false or
 * 0.
 */
using OBVATO.Core;
using System.Collections.Generic;
using OBVATO.Utilities;
using OBVATO.Core.Filter;


namespace OBVATO.Core
{
    public class FormItemMetaData : JCBaseModel
    {
        /// <summary>
        /// No getter here creates a list, so anyone reading AvailableActorIds, AvailableRoleIds,
        /// FilterParams or MultipleChoicesText must handle null.
        /// </summary>
        private List<int> m_AvailableActorIds;
        private List<int> m_AvailableRoleIds;
        private bool m_AllowMultiSelection;
        private List<FilterParams> m_FilterParams;
        private string m_Extensions;
        private bool m_HideSelectedFilters;
        private bool m_AllowTime;
        /// <summary>
        /// Nullable, so null (no type chosen) stays distinct from every MultiChoiceType value.
        /// </summary>
        private MultiChoiceType? m_MultipleChoicesType;
        private List<Dictionary<string, string>> m_MultipleChoicesText;
        private bool m_DisplayAsDropDown;
        /// <summary>
        /// Unlike the other ids this one is nullable, so null and 0 are separate states, and
        /// switching between them raises a notification.
        /// </summary>
        private int? m_JaltetroFolderId;
        private int m_ClassificationDefId;
        private ActorChoiceType m_ActorChoiceType;
        /// <summary>
        /// Starts null like the list fields; keys and values are stored as given.
        /// </summary>
        private Dictionary<string, string> m_ButtonLabel;
        private bool m_Repeatable;
        /// <summary>
        /// FixedCount, Repeatable and MaxCount are independent here: no code in this class ties
        /// MaxCount to either flag.
        /// </summary>
        private bool m_FixedCount;
        private int m_MaxCount;
        /// <summary>
        /// The int ids start at 0, so an untouched id cannot be told apart from one explicitly set
        /// to 0.
        /// </summary>
        private int m_ActivityDefinitionId;
        private int m_ActivityStatusId;
        private int m_AppointmentTakenActivityStatusId;
        private int m_TimetableTemplateId;

        public List<int> AvailableActorIds
        {
            get { return m_AvailableActorIds; }
            set
            {
                // List<int> does not overload !=, so this is a reference test: assigning the same
                // instance does nothing, and editing the list in place raises no notification;
                // only a new list instance does.
                if (m_AvailableActorIds != value)
                {
                    m_AvailableActorIds = value;
                    NotifyPropertyChanged("AvailableActorIds");
                }
            }
        }

        public List<int> AvailableRoleIds
        {
            get { return m_AvailableRoleIds; }
            set
            {
                if (m_AvailableRoleIds != value)
                {
                    m_AvailableRoleIds = value;
                    NotifyPropertyChanged("AvailableRoleIds");
                }
            }
        }

        public bool AllowMultiSelection
        {
            get { return m_AllowMultiSelection; }
            set
            {
                if (m_AllowMultiSelection != value)
                {
                    m_AllowMultiSelection = value;
                    NotifyPropertyChanged("AllowMultiSelection");
                }
            }
        }

        public List<FilterParams> FilterParams
        {
            get { return m_FilterParams; }
            set
            {
                // Same reference rule: a caller that changes filter parameters must assign a new
                // list to get a FilterParams notification.
                if (m_FilterParams != value)
                {
                    m_FilterParams = value;
                    NotifyPropertyChanged("FilterParams");
                }
            }
        }

        public string Extensions
        {
            get { return m_Extensions; }
            set
            {
                // String != compares contents, so an equal string in another instance raises
                // nothing, while null and "" count as different values.
                if (m_Extensions != value)
                {
                    m_Extensions = value;
                    NotifyPropertyChanged("Extensions");
                }
            }
        }

        public bool HideSelectedFilters
        {
            get { return m_HideSelectedFilters; }
            set
            {
                if (m_HideSelectedFilters != value)
                {
                    m_HideSelectedFilters = value;
                    NotifyPropertyChanged("HideSelectedFilters");
                }
            }
        }

        public bool AllowTime
        {
            get { return m_AllowTime; }
            set
            {
                if (m_AllowTime != value)
                {
                    m_AllowTime = value;
                    NotifyPropertyChanged("AllowTime");
                }
            }
        }

        public MultiChoiceType? MultipleChoicesType
        {
            get { return m_MultipleChoicesType; }
            set
            {
                // The lifted comparison treats null to null as unchanged and null to any value as
                // a change.
                if (m_MultipleChoicesType != value)
                {
                    m_MultipleChoicesType = value;
                    NotifyPropertyChanged("MultipleChoicesType");
                }
            }
        }

        public List<Dictionary<string, string>> MultipleChoicesText
        {
            get { return m_MultipleChoicesText; }
            set
            {
                // Only the outer list reference is compared; changes inside its dictionaries raise
                // no notification.
                if (m_MultipleChoicesText != value)
                {
                    m_MultipleChoicesText = value;
                    NotifyPropertyChanged("MultipleChoicesText");
                }
            }
        }

        public bool DisplayAsDropDown
        {
            get { return m_DisplayAsDropDown; }
            set
            {
                if (m_DisplayAsDropDown != value)
                {
                    m_DisplayAsDropDown = value;
                    NotifyPropertyChanged("DisplayAsDropDown");
                }
            }
        }

        public int? JaltetroFolderId
        {
            get { return m_JaltetroFolderId; }
            set
            {
                // Nullable comparison: going from 5 to null, or from null to 0, both notify.
                if (m_JaltetroFolderId != value)
                {
                    m_JaltetroFolderId = value;
                    NotifyPropertyChanged("JaltetroFolderId");
                }
            }
        }

        public int ClassificationDefId
        {
            get { return m_ClassificationDefId; }
            set
            {
                if (m_ClassificationDefId != value)
                {
                    m_ClassificationDefId = value;
                    NotifyPropertyChanged("ClassificationDefId");
                }
            }
        }

        public ActorChoiceType ActorChoiceType
        {
            get { return m_ActorChoiceType; }
            set
            {
                if (m_ActorChoiceType != value)
                {
                    m_ActorChoiceType = value;
                    NotifyPropertyChanged("ActorChoiceType");
                }
            }
        }

        public Dictionary<string, string> ButtonLabel
        {
            get { return m_ButtonLabel; }
            set
            {
                // Reference comparison, as with the list properties; adding a key to the current
                // dictionary raises nothing.
                if (m_ButtonLabel != value)
                {
                    m_ButtonLabel = value;
                    NotifyPropertyChanged("ButtonLabel");
                }
            }
        }

        public bool Repeatable
        {
            get { return m_Repeatable; }
            set
            {
                if (m_Repeatable != value)
                {
                    m_Repeatable = value;
                    NotifyPropertyChanged("Repeatable");
                }
            }
        }

        public bool FixedCount
        {
            get { return m_FixedCount; }
            set
            {
                if (m_FixedCount != value)
                {
                    m_FixedCount = value;
                    NotifyPropertyChanged("FixedCount");
                }
            }
        }

        public int MaxCount
        {
            get { return m_MaxCount; }
            set
            {
                // Any int is stored, including 0 and negative values.
                if (m_MaxCount != value)
                {
                    m_MaxCount = value;
                    NotifyPropertyChanged("MaxCount");
                }
            }
        }

        public int ActivityDefinitionId
        {
            get { return m_ActivityDefinitionId; }
            set
            {
                if (m_ActivityDefinitionId != value)
                {
                    m_ActivityDefinitionId = value;
                    NotifyPropertyChanged("ActivityDefinitionId");
                }
            }
        }

        public int ActivityStatusId
        {
            get { return m_ActivityStatusId; }
            set
            {
                if (m_ActivityStatusId != value)
                {
                    m_ActivityStatusId = value;
                    NotifyPropertyChanged("ActivityStatusId");
                }
            }
        }

        public int AppointmentTakenActivityStatusId
        {
            get { return m_AppointmentTakenActivityStatusId; }
            set
            {
                if (m_AppointmentTakenActivityStatusId != value)
                {
                    m_AppointmentTakenActivityStatusId = value;
                    NotifyPropertyChanged("AppointmentTakenActivityStatusId");
                }
            }
        }

        public int TimetableTemplateId
        {
            get { return m_TimetableTemplateId; }
            set
            {
                if (m_TimetableTemplateId != value)
                {
                    m_TimetableTemplateId = value;
                    NotifyPropertyChanged("TimetableTemplateId");
                }
            }
        }
    }
}
