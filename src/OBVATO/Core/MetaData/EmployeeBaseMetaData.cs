/*
 * Keeps an employee's default activity assignees in a collection and turns any change inside it
 * into a notification for the property itself. The getter creates the collection on first read and
 * subscribes a handler to its Changed event. The setter moves that subscription from the old
 * collection to the new one. The handler calls NotifyPropertyChanged with the same name the setter
 * uses, so listeners get one signal both for replacing the collection and for editing it.
 * DefaultActivityAssignee holds the four values of one entry, each notifying only when it changes.
 */
using OBVATO.Core.DocManageDataObject;
using OBVATO.Utilities;
using System;

namespace OBVATO.Core.MetaData
{
    public class EmployeeBaseMetaData : BaseMetaData
    {
        private ObservableItemCollection<DefaultActivityAssignee> m_DefaultActivityAssignees;

        public ObservableItemCollection<DefaultActivityAssignee> DefaultActivityAssignees
        {
            get
            {
                // Lazy creation raises no notification. After the setter stores null, the next
                // read builds a new, empty collection and subscribes to it.
                if(m_DefaultActivityAssignees== null){
                    m_DefaultActivityAssignees = new ObservableItemCollection<DefaultActivityAssignee>();
                    m_DefaultActivityAssignees.Changed += m_DefaultActivityAssignees_Changed;
                }
                return m_DefaultActivityAssignees;
            }

            set
            {
                // Skipping an assignment of the same collection also keeps the handler from being
                // attached to it twice.
                if (this.m_DefaultActivityAssignees != value)
                {

                    // Detaching first stops the replaced collection from raising notifications on
                    // this object.
                    if (this.m_DefaultActivityAssignees != null)
                        this.m_DefaultActivityAssignees.Changed -= m_DefaultActivityAssignees_Changed;

                    this.m_DefaultActivityAssignees = value;

                    if (this.m_DefaultActivityAssignees != null)
                        this.m_DefaultActivityAssignees.Changed += m_DefaultActivityAssignees_Changed;

                    this.NotifyPropertyChanged("DefaultActivityAssignees");
                }
            }
        }

        private void m_DefaultActivityAssignees_Changed(object sender, EventArgs e)
        {           
            this.NotifyPropertyChanged("DefaultActivityAssignees");
        }
    }

    public class DefaultActivityAssignee : JCBaseModel
    {
        private int m_ActivityDefTypeId;
        public int ActivityDefTypeId
        {
            get { return this.m_ActivityDefTypeId; }
            set
            {
                if (this.m_ActivityDefTypeId != value)
                {
                    this.m_ActivityDefTypeId = value;
                    NotifyPropertyChanged("ActivityDefTypeId");
                }
            }
        }

        private AssigneeType m_AssigneeType;
        public AssigneeType AssigneeType
        {
            get { return this.m_AssigneeType; }
            set
            {
                if (this.m_AssigneeType != value)
                {
                    this.m_AssigneeType = value;
                    NotifyPropertyChanged("AssigneeType");
                }
            }
        }

        private int m_IntervenorRoleId;
        public int IntervenorRoleId
        {
            get { return this.m_IntervenorRoleId; }
            set
            {
                if (this.m_IntervenorRoleId != value)
                {
                    this.m_IntervenorRoleId = value;
                    NotifyPropertyChanged("IntervenorRoleId");
                }
            }
        }

        private int m_ActorId;
        public int ActorId
        {
            get { return this.m_ActorId; }
            set
            {
                if (this.m_ActorId != value)
                {
                    this.m_ActorId = value;
                    NotifyPropertyChanged("ActorId");
                }
            }
        }
    }

    public class EmployeeBaseMetaDataFactory : MetaDataFactoryRegister<EmployeeBaseMetaData>
    {
        public EmployeeBaseMetaDataFactory() : base(() => new EmployeeBaseMetaData()) { }
    }
}
