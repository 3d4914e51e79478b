/*
 * Wraps an EmployeeMatter for editing and ties it to the employee record named by its
 * EmployeeActorId. The employee, its colleagues, fees, default activity assignees, employee
 * metadata, user login and stenography records are loaded lazily on first access and cached until
 * DetachData drops them. Stenography additions, removals and edits mark the matter dirty through
 * event handlers, and removed items are queued for deletion. Save writes a dirty employee first,
 * then saves dirty stenographies and deletes queued ones inside one storage transaction, and only
 * then saves the matter itself. Validation requires exactly one employee reference person and
 * forbids replacing the employee the matter was loaded with.
 */
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Licensing;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class EmployeeMatterModel : MatterModel
    {
        public EmployeeMatterModel(EmployeeMatter matter)
            : base(matter)
        {
            // The employee loaded with the matter is captured here and on each AttachData; ValidateReferencePersons
            // compares against it so a saved matter cannot be moved to another employee.
            m_PreviousEmployeeActorId = EmployeeActorId;
        }

        #region Properties

        public int EmployeeActorId
        {
            get
            {
                return this.EmployeeMatter.EmployeeActorId;
            }

            set
            {
                // Notifies only on a real change. EmployeeActorName and EmployeeId are derived
                // from the actor id, so they are announced together with it. The cached Employee,
                // Colleagues and fees are not reset here; only DetachData clears them.
                if (this.EmployeeMatter.EmployeeActorId != value)
                {
                    this.EmployeeMatter.EmployeeActorId = value;
                    NotifyPropertyChanged("EmployeeActorId");
                    NotifyPropertyChanged("EmployeeActorName");
                    NotifyPropertyChanged("EmployeeId");
                }
            }
        }

        public string EmployeeActorName
        {
            get
            {
                var trader = this.EmployeeMatter.EmployeeActor;
                // Returns an empty string, never null, when the matter has no loaded actor.
                return trader != null ? trader.DisplayName : string.Empty;
            }
        }

        public int EmployeeId
        {
            get
            {
                // Looked up through BTEmployee on every read rather than cached, so it follows the
                // current EmployeeActorId.
                return BTEmployee.GetEmployeeIdFromActorId(this.EmployeeMatter.EmployeeActorId, this.Context);
            }
        }

        public ColleagueCollectionModel Colleagues
        {
            get
            {
                // Built once from the cached Employee and reset only in DetachData.
                if (m_colleagues == null)
                    m_colleagues = new ColleagueCollectionModel(this.Employee.Colleagues);
                return m_colleagues;
            }
        }
        
        public TarifCollectionModel EmployeeFees
        {
            get
            {
                if (m_EmployeeFees == null)
                {
                    m_EmployeeFees = new TarifCollectionModel(this.Employee.Fees);
                }
                return m_EmployeeFees;
            }
        }

        public StenographyCollectionModel Stenographys
        {
            get
            {
                if (m_Stenographys == null)
                {
                    // The actor id is read once, so the load criterion and the collection model
                    // use the same value.
                    int employeeActorId = this.EmployeeMatter.EmployeeActorId;
                    StenographyCollection stenographys = new StenographyCollection(this.Context);
                    stenographys.Load(new Criterion(BusinessEntity.Stenography, StenographyAttributes.ActorId, employeeActorId), 0, 0);

                    m_Stenographys = new StenographyCollectionModel(stenographys, employeeActorId);
                    // Subscribed after the model is built, so the items it starts with do not
                    // reach the handlers.
                    m_Stenographys.CollectionChanged += m_Stenographys_CollectionChanged;
                    m_Stenographys.CollectionItemModified += m_Stenographys_CollectionItemModified;
                    // The deletion queue exists only once this getter has run; Save and DetachData
                    // rely on that order.
                    m_StenographysToDelete = new List<Stenography>();
                }

                return m_Stenographys;
            }
        }

        private void m_Stenographys_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove count. Other actions such as Replace or Reset neither queue
            // deletions nor mark the matter dirty.
            if (e.Action == NotifyCollectionChangedAction.Add || e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.Action == NotifyCollectionChangedAction.Remove)
                {
                    if (e.OldItems != null)
                    {
                        foreach (StenographyCollectionItemModel collectionItem in e.OldItems)
                        {
                            // The underlying Stenography is queued, not the item model. Save
                            // deletes it later only if it has an Id, so removed items that were
                            // never stored are simply dropped.
                            this.m_StenographysToDelete.Add(collectionItem.Stenography);
                        }
                    }
                }
                this.Data.Tracker.IsDirty = true;
            }
        }

        private void m_Stenographys_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            // Notifications about an item's own IsDirty or Error state do not flag the matter as
            // edited; any other property change does.
            if (e.PropertyName != "IsDirty" && e.PropertyName != "Error")
                this.Data.Tracker.IsDirty = true;
        }

        public DefaultActivityAssigneeCollectionModel DefaultActivityAssignees
        {
            get
            {
                if (m_DefaultActivityAssignees == null)
                {
                    // The tracker is paused around construction, which reads EmployeeMetaData and
                    // may create employee metadata, so this setup is not recorded as an edit of
                    // the employee.
                    this.Employee.Tracker.Pause();
                    m_DefaultActivityAssignees = new DefaultActivityAssigneeCollectionModel(this.EmployeeMetaData.DefaultActivityAssignees, this.Context);
                    this.Employee.Tracker.Resume();
                }
                return m_DefaultActivityAssignees;
            }
        }

        #endregion Properties

        #region Fields

        private List<Stenography> m_StenographysToDelete;

        private DefaultActivityAssigneeCollectionModel m_DefaultActivityAssignees;

        #endregion

        #region Fields

        protected EmployeeMatter EmployeeMatter
        {
            get
            {
                if (this.m_EmployeeMatter == null)
                {
                    // Cast with as, so the result is null when Data is not an EmployeeMatter; it
                    // is cached until DetachData.
                    this.m_EmployeeMatter = this.Data as EmployeeMatter;
                }
                return this.m_EmployeeMatter;
            }
        }

        protected Employee Employee
        {
            get
            {
                if (this.m_Employee == null)
                {
                    // Loaded by the matter's actor id on first use. If EmployeeActorId changes
                    // later, this cached instance is kept until DetachData.
                    this.m_Employee = BTEmployee.GetEmployee(this.EmployeeMatter.EmployeeActorId, this.Context, true);
                }
                return this.m_Employee;
            }
        }

        public UserLogin UserLogin
        {
            get
            {
                if (this.m_UserLogin == null)
                {
                    this.m_UserLogin = new UserLogin(this.Context);
                    // Filters logins by the employee's ActorId; the result is cached like the
                    // other lazy members.
                    this.m_UserLogin.Load(new Criterion(CoreLoginEntity.Application, UserLoginAttributes.ActorId, this.Employee.ActorId));
                }
                return this.m_UserLogin;
            }
        }

        protected EmployeeBaseMetaData EmployeeMetaData
        {
            get
            {
                // Repairs the employee's metadata in two steps. A missing MetaData record is
                // created around a new EmployeeBaseMetaData, and a record whose MetaDataObject is
                // not an EmployeeBaseMetaData gets a new one. Each write is wrapped in Pause and
                // Resume of the matching tracker, so the repair itself is not tracked as a change.
                if (this.m_EmployeeMetaData == null && this.Employee != null)
                {
                    if (this.Employee.EmployeeMetaData == null)
                    {
                        this.Employee.Tracker.Pause();
                        this.Employee.EmployeeMetaData = new MetaData(this.Context)
                        {
                            MetaDataObject = new EmployeeBaseMetaData()
                        };
                        this.Employee.Tracker.Resume();
                    }
                    this.m_EmployeeMetaData = this.Employee.EmployeeMetaData.MetaDataObject as EmployeeBaseMetaData;
                    if (this.m_EmployeeMetaData == null)
                    {
                        this.m_EmployeeMetaData = new EmployeeBaseMetaData();
                        this.Employee.EmployeeMetaData.Tracker.Pause();
                        this.Employee.EmployeeMetaData.MetaDataObject = this.m_EmployeeMetaData;
                        this.Employee.EmployeeMetaData.Tracker.Resume();
                    }
                }
                return this.m_EmployeeMetaData;
            }
        }

        private ColleagueCollectionModel m_colleagues;
        private TarifCollectionModel m_EmployeeFees;
        private Employee m_Employee;
        private UserLogin m_UserLogin;
        private StenographyCollectionModel m_Stenographys;
        private int m_PreviousEmployeeActorId;
        private EmployeeMatter m_EmployeeMatter;
        private EmployeeBaseMetaData m_EmployeeMetaData;
        #endregion Fields

        protected override void AttachData()
        {
            base.AttachData();
            // Re-captures the baseline for ValidateReferencePersons each time new data is
            // attached.
            m_PreviousEmployeeActorId = EmployeeActorId;
            // A null property name, by the INotifyPropertyChanged convention, tells bindings that
            // every property may have changed.
            this.NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Each lazy cache is dropped, so the next access rebuilds it from the newly attached
            // data.
            this.m_colleagues = null;
            this.m_EmployeeFees = null;
            this.m_EmployeeMatter = null;
            this.m_Employee = null;
            this.m_UserLogin = null;
            this.m_EmployeeMetaData = null;
            if (this.m_Stenographys != null)
            {
                // Unhooked from the old collection, and pending deletions belonging to the old
                // data are discarded.
                this.m_Stenographys.CollectionChanged -= m_Stenographys_CollectionChanged;
                this.m_StenographysToDelete.Clear();
            }
            this.m_Stenographys = null;
            this.m_DefaultActivityAssignees = null;
        }

        protected override string GetClientOrSupplierNumber()
        {
            return string.Empty;
        }

        protected override void ValidateReferencePersons(ValidationResult result)
        {
            // Counts reference persons holding the Employee role with a real actor; rows with no
            // role or with actor 0 are ignored. The query is deferred and is enumerated by both
            // Count and First.
            var employees = this.ReferencePersonCollectionModel.Where(x => x.Role?.SystemId == IntervenorRoleSystemIds.Employee && x.ActorId != 0);

            int employeeCount = employees.Count();

            if (employeeCount == 0)
            {
                result.ErrorMessage = ModelStrings.ErrorNoEmployee;
            }

            else if (employeeCount > 1)
            {
                result.ErrorMessage = ModelStrings.ErrorOnlyOneEmployee;
            }

            else if (m_PreviousEmployeeActorId != 0 && employees.First().ActorId != m_PreviousEmployeeActorId)
            {
                // Reached only with exactly one employee. A new matter has baseline 0 and may pick
                // anyone. A matter loaded with actor 42 whose reference person is now 57 fails
                // here.
                result.ErrorMessage = ModelStrings.ErrorCannotChangeEmployee;
            }
        }

        public override void SetNextNumber()
        {
            // The number pattern is chosen by data class id and matter type.
            NumberExpression numberExpression = BTNumberExpression.GetForMatter(this.Data.ClassId, this.Matter.MatterTypeRef, this.Context);
            this.Number = numberExpression.GetNextNumber();
        }

        public override Status Save()
        {
            Status result = Status.Ok;
            // The obligatory-classification rule is switched off before saving and is not switched
            // back on here.
            this.Matter.Classifications.DisableObligatoryRule = true;

            // Uses the field, not the Employee property, so an employee that was never loaded is
            // not fetched just to be saved. This save runs before the transaction below, outside
            // it.
            if (m_Employee != null && m_Employee.IsDirty)
            {
                result = m_Employee.Save();
            }

            // The lambda writes into the captured result, which the code after the transaction
            // reads. An early return leaves the failing status there.
            this.Context.Storage.Transaction(() => {
                if (result != Status.Ok)
                    return result;

                // Reading Stenographys here loads the collection if needed and also guarantees
                // that m_StenographysToDelete exists before the loop below uses it.
                foreach (StenographyCollectionItemModel stenography in this.Stenographys)
                {
                    // Dirty entries are stamped with the matter's employee before saving, so new
                    // rows are attached to that actor.
                    if (stenography.IsDirty)
                    {
                        (stenography.Data as Stenography).ActorId = EmployeeMatter.EmployeeActorId;
                        result = stenography.Save();
                    }
                    
                    if (result != Status.Ok)
                        return result;
                }

                foreach (var stenography in m_StenographysToDelete)
                {
                    // Entries with Id 0 were never stored, so there is nothing to delete.
                    if (stenography.Id != 0)
                    {
                        result = stenography.Delete();

                        if (result != Status.Ok)
                            return result;
                    }
                }

                // Cleared only after every save and delete succeeded. After an early return the
                // queue remains for the next attempt.
                m_StenographysToDelete.Clear();
                return result;
            });

            // The matter itself is saved last, and only when everything before it succeeded.
            if (result == Status.Ok)
                result = base.Save();
            return result;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            const string bullet = "      • ";
            base.FillErrorMsg(errors, errorLevel);

            // Each collection adds its own block of messages, indented with the bullet, after the
            // base messages.
            errors.Add(this.Colleagues.GetCollectionErrorMsg(this.Colleagues.Name, bullet, errorLevel));
            errors.Add(this.EmployeeFees.GetCollectionErrorMsg(this.EmployeeFees.Name, bullet, errorLevel));
            errors.Add(this.Stenographys.GetCollectionErrorMsg(this.Stenographys.Name, bullet, errorLevel));
        }

        public override bool IsValid()
        {
            this.Matter.Classifications.DisableObligatoryRule = true;

            bool isValid = base.IsValid();

            // Separate ifs are used instead of &&, so every collection is validated even after an
            // earlier failure and FillErrorMsg can report all of them.
            if (!this.Colleagues.IsValid())
            {
                isValid = false;
            }

            if(!this.EmployeeFees.IsValid())
            {
                isValid = false;
            }

            if (!this.Stenographys.IsValid())
            {
                isValid = false;
            }

            return isValid;
        }
    }
}
