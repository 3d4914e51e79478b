using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// One assignee of the activities edited together: the actor the activities had
    /// (OriginalAssigneeActorId, null for an assignee added here), the actor they get
    /// (NewAssigneeActorId) and whether it is removed from them.
    /// </summary>
    public class AssigneeMultiEditItemModel : JCBaseModel
    {
        private int? m_NewAssigneeActorId;
        private string m_AssigneeActorName;
        private bool m_Deleted;

        public int? OriginalAssigneeActorId { get; set; }

        public int? NewAssigneeActorId
        {
            get { return m_NewAssigneeActorId; }
            set
            {
                if (m_NewAssigneeActorId != value)
                {
                    m_NewAssigneeActorId = value;
                    NotifyPropertyChanged("NewAssigneeActorId");
                }
            }
        }

        public string AssigneeActorName
        {
            get { return m_AssigneeActorName; }
            set
            {
                if (m_AssigneeActorName != value)
                {
                    m_AssigneeActorName = value;
                    NotifyPropertyChanged("AssigneeActorName");
                }
            }
        }

        public bool Deleted
        {
            get { return m_Deleted; }
            set
            {
                if (m_Deleted != value)
                {
                    m_Deleted = value;
                    NotifyPropertyChanged("Deleted");
                }
            }
        }
    }
}
