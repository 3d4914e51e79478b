/*
 * Presents one mapping behavior for binding. The date option, detail flag and activity code are
 * read from and written straight through to the wrapped MappingBehavior, and a change notification
 * is raised only when a value really changes. The activity code is resolved lazily through the
 * stored context and cached. GetBehavior returns the same instance that the setters modify.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class MappingBehaviorCollectionItemModel : JCBaseModel
    {
        private ActivityCode m_ActivityCode;
        private MappingBehavior m_Behavior;
        private Context m_Context;

        public MappingBehaviorCollectionItemModel(MappingBehavior behavior, Context context)
        {
            this.m_Context = context;
            this.m_Behavior = behavior;
        }

        public string ActivityCodeName
        {
            get
            {
                // An id of zero means no activity code, so the name is empty and no lookup is
                // made.
                if (Behavior.ActivityCodeId == 0) return string.Empty;
                else return ActivityCode.Code;
            }
        }

        public int? ActivityCodeId
        {
            get => (int?)Behavior.ActivityCodeId;
            set
            {
                if (Behavior.ActivityCodeId != value)
                {
                    Behavior.ActivityCodeId = (int)value;
                    NotifyPropertyChanged("ActivityCodeId");
                }
            }
        }
        public GroupingDateOption GroupingDateOption
        {
            get => Behavior.DateOption;
            set
            {
                if (Behavior.DateOption != value)
                {
                    Behavior.DateOption = value;
                    NotifyPropertyChanged("GroupingDateOption");
                }
            }
        }
        /// <summary>
        /// Maps the date option to a boolean. True means InvoiceDate, so any other option reads as
        /// false, and setting false stores TransactionDate.
        /// </summary>
        public bool IsInvoiceDate
        {
            get
            {
                if (GroupingDateOption == GroupingDateOption.InvoiceDate) return true;
                else return false;
            }
            set
            {
                if (value) GroupingDateOption = GroupingDateOption.InvoiceDate;
                else GroupingDateOption = GroupingDateOption.TransactionDate;
                // Raised even when the option did not change; the GroupingDateOption setter raises
                // its own notification only on an actual change.
                NotifyPropertyChanged("IsInvoiceDate");
            }
        }

        public bool Detailed
        {
            get => Behavior.Detailed;
            set
            {
                if (Behavior.Detailed != value)
                {
                    Behavior.Detailed = value;
                    NotifyPropertyChanged("Detailed");
                }
            }
        }

        public MappingBehavior GetBehavior()
        {
            return Behavior;
        }
        private ActivityCode ActivityCode
        {
            get
            {
                if (ActivityCodeId == 0) return null;
                // The cache is reloaded whenever its id differs from the behavior's current id, so
                // a changed ActivityCodeId shows on the next read without clearing the cache.
                if (m_ActivityCode == null || m_ActivityCode.Id != ActivityCodeId)
                {
                    m_ActivityCode = Singleton<ActivityCodeCreator>.Instance.Create(Behavior.ActivityCodeId, m_Context);
                }
                return m_ActivityCode;
            }
        }

        internal MappingBehavior Behavior => m_Behavior;
    }
}
