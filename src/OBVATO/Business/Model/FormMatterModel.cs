/*
 * Business model for a form matter. It exposes the matter's form id, form-group settings, ordered
 * classifications and appointment contact details. These settings live in a
 * MatterMultipleFormsBaseMetaData entry, which is created on first read when the matter has none.
 * Intervenors are searched by role to find the applicant and the approver, and to tell whether the
 * current user is an assignee. Reference-person validation enforces one requester and at most one
 * approver, and for one matter type an assignee or manager, with every assignee required to be an
 * employee. Save resolves the form once and skips the save entirely when that form is a guide.
 */
using OBVATO.Business.Model.ValidationManagers;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using System;
using System.Linq;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Matter Form business logic.
    /// </summary>
    public class FormMatterModel : MatterModel
    {
        /// <summary>
        /// Cached lookup of the assignee role item, filled by JurisMandatAssigneeClassification.
        /// </summary>
        private ClassificationItem m_JurisMandatAssigneeClassification;
        private MatterFormCollectionModel m_MatterForms;
        /// <summary>
        /// Resolved lazily in Save from FormId and reset in DetachData.
        /// </summary>
        private Form m_Form;
        public FormMatterModel(Matter matter) : base(matter)
        {
        }

        #region Properties

        public int? FormId
        {
            get
            {
                // The setter keeps one form id on all matter forms, so the first one stands for
                // the set. The getter returns null when there are no matter forms.
                if (this.Matter.MatterForms.Count == 0)
                    return null;

                return this.Matter.MatterForms.First().FormId;
            }

            set
            {
                // Null clears the id on every matter form by setting it to 0.
                if (value == null)
                {
                    foreach (MatterForm matterForm in this.Matter.MatterForms)
                    {
                        matterForm.FormId = 0;
                    }
                    NotifyPropertyChanged(nameof(this.FormId));
                }

                else if (this.Matter.MatterForms.Any() && this.Matter.MatterForms.First().FormId != value)
                {
                    // A non-null value is written to every matter form only if at least one exists
                    // and the first one differs. With no matter forms the value is ignored and
                    // nothing is notified.
                    foreach (MatterForm matterForm in this.Matter.MatterForms)
                    {
                        matterForm.FormId = value.Value;
                    }
                    NotifyPropertyChanged(nameof(this.FormId));
                }
            }
        }

        public int[] OrderedClassifications
        {
            get
            {
                if (this.MatterMultipleFormsMetadata == null)
                    return null;
                return this.MatterMultipleFormsMetadata.SelectedClassifications;
            }

            set
            {
                // Compares array references, so assigning a new array with the same contents still
                // replaces the value and notifies. Setters do not null-check because the metadata
                // getter creates the entry when it is missing.
                if (this.MatterMultipleFormsMetadata.SelectedClassifications != value)
                {
                    this.MatterMultipleFormsMetadata.SelectedClassifications = value;
                    NotifyPropertyChanged(nameof(this.OrderedClassifications));
                }
            }
        }

        public int FormGroupId
        {
            get
            {
                if (this.MatterMultipleFormsMetadata == null)
                    return 0;
                return this.MatterMultipleFormsMetadata.FormGroupId;
            }

            set
            {
                if (this.MatterMultipleFormsMetadata.FormGroupId != value)
                {
                    this.MatterMultipleFormsMetadata.FormGroupId = value;
                    NotifyPropertyChanged(nameof(this.FormGroupId));
                }
            }
        }

        public Intervenor Applicant
        {
            get
            {
                // First intervenor holding the requester role, or null when there is none.
                return this.Matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.FormRequester));
            }
        }

        public Intervenor Approving
        {
            get
            {
                return this.Matter.Intervenors.FirstOrDefault(x => x.HasRole(IntervenorRoleSystemIds.FormApprove));
            }
        }

        public bool IsCurrentUserAnAssignee
        {
            get
            {
                // Compares each assignee's actor id with the current user's; GetCurrentUserActorId
                // is called for every intervenor checked.
                var intervenorItems = this.Matter.Intervenors.Where(x => x.HasRole(IntervenorRoleSystemIds.JurisMandatAssigne) && x.ActorId == this.Context.GetCurrentUserActorId());
                return intervenorItems.Count() != 0;
            }
        }

        public int AppointmentActorId
        {
            get
            {
                if (MatterMultipleFormsMetadata == null)
                    return 0;
                return this.MatterMultipleFormsMetadata.AppointmentActorId;
            }

            set
            {
                if (this.MatterMultipleFormsMetadata.AppointmentActorId != value)
                {
                    this.MatterMultipleFormsMetadata.AppointmentActorId = value;
                    NotifyPropertyChanged(nameof(AppointmentActorId));
                }
            }
        }

        public string AppointmentActorFirstName
        {
            get
            {
                // Each appointment getter returns an empty string only when no metadata is
                // available. The setters write straight into the metadata.
                if (this.MatterMultipleFormsMetadata == null)
                    return "";
                var appointmentActor = this.MatterMultipleFormsMetadata.AppointmentActorFirstName;

                return appointmentActor;
            }
            set
            {
                if (MatterMultipleFormsMetadata.AppointmentActorFirstName != value)
                {
                    this.MatterMultipleFormsMetadata.AppointmentActorFirstName = value;
                    NotifyPropertyChanged(nameof(AppointmentActorFirstName));
                }
            }
        }

        public string AppointmentActorLastName
        {
            get
            {
                if (this.MatterMultipleFormsMetadata == null)
                    return "";
                var appointmentActor = this.MatterMultipleFormsMetadata.AppointmentActorLastName;
                return appointmentActor;
            }
            set
            {
                if (MatterMultipleFormsMetadata.AppointmentActorLastName != value)
                {
                    this.MatterMultipleFormsMetadata.AppointmentActorLastName = value;
                    NotifyPropertyChanged(nameof(AppointmentActorLastName));
                }
            }
        }

        public string AppointmentActorEmail
        {
            get
            {
                if (this.MatterMultipleFormsMetadata == null)
                    return "";
                var appointmentActor = this.MatterMultipleFormsMetadata.AppointmentActorEmail;
                return appointmentActor;
            }
            set
            {
                if (MatterMultipleFormsMetadata.AppointmentActorEmail != value)
                {
                    this.MatterMultipleFormsMetadata.AppointmentActorEmail = value;
                    NotifyPropertyChanged(nameof(AppointmentActorEmail));
                }
            }
        }

        public string AppointmentActorPhone
        {
            get
            {
                if (this.MatterMultipleFormsMetadata == null)
                    return "";
                var appointmentActor = this.MatterMultipleFormsMetadata.AppointmentActorPhone;
                return appointmentActor;
            }
            set
            {
                if (MatterMultipleFormsMetadata.AppointmentActorPhone != value)
                {
                    this.MatterMultipleFormsMetadata.AppointmentActorPhone = value;
                    NotifyPropertyChanged(nameof(AppointmentActorPhone));
                }
            }
        }

        public ClassificationItem JurisMandatAssigneeClassification
        {
            get
            {
                // Queried on first read. If the role item is not found, the field stays null and
                // the lookup is repeated on the next read.
                if (this.m_JurisMandatAssigneeClassification == null)
                {
                    var classificationDef = BTClassification.GetClassificationDef(this.Context, ClassificationSystemIds.IntervenorRole);
                    this.m_JurisMandatAssigneeClassification = classificationDef.Items.FirstOrDefault(x => x.SystemId == IntervenorRoleSystemIds.JurisMandatAssigne);
                }
                return m_JurisMandatAssigneeClassification;
            }
        }

        #endregion

        #region Fields

        public MatterMultipleFormsBaseMetaData MatterMultipleFormsMetadata
        {
            get
            {
                // The stored entry is read on every access; it is not cached in a field.
                MatterMultipleFormsBaseMetaData metadata = this.Matter.MetaDataCollection.GetData<MatterMultipleFormsBaseMetaData>();

                if (metadata == null)
                {
                    MatterMultipleFormsBaseMetaData newMetadata = new MatterMultipleFormsBaseMetaData();
                    // A new entry starts with the current approver's actor id, or 0 when there is
                    // none, and with an empty classification array rather than null.
                    newMetadata.ApprovingActorId = this.Approving != null ? this.Approving.ActorId : 0;
                    newMetadata.SelectedClassifications = new int[0];
                    MetaData metaData = new MetaData(this.Context);
                    metaData.MetaDataObject = newMetadata;
                    // Links the entry to this matter by class id and id.
                    metaData.ObjectClassId = this.ClassId;
                    metaData.ObjectId = this.Id;

                    // Tracking is stopped while the default entry is added, so merely reading the
                    // settings does not make the matter dirty.
                    this.Data.Tracker.Stop();
                    this.Matter.MetaDataCollection.Add(metaData);
                    this.Data.Tracker.Start();

                    // Read back from the collection, so callers get the instance the collection
                    // returns.
                    return this.Matter.MetaDataCollection.GetData<MatterMultipleFormsBaseMetaData>();
                }

                else
                {
                    return metadata;
                }
            }
        }

        public MatterFormCollectionModel MatterForms
        {
            get
            {
                if (m_MatterForms == null)
                {
                    m_MatterForms = new MatterFormCollectionModel(this.Matter.MatterForms);
                }
                return m_MatterForms;
            }
        }

        #endregion

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
        }

        protected override void ValidateReferencePersons(ValidationResult result)
        {
            // Applicant validation
            var requesterCount = this.ReferencePersonCollectionModel.Count(x => x.Role?.SystemId == IntervenorRoleSystemIds.FormRequester && x.ActorId != 0);

            // Exactly one requester with a real actor is required. Each check in this method
            // assigns result.ErrorMessage, so when several fail, the message from the last failing
            // check is the one left.
            if (requesterCount == 0)
            {
                result.ErrorMessage = ModelStrings.ErrorNoRequester;
            }

            else if (requesterCount > 1)
            {
                result.ErrorMessage = ModelStrings.ErrorOnlyOneRequester;
            }

            // Approving validation
            var approverCount = this.ReferencePersonCollectionModel.Count(x => x.Role?.SystemId == IntervenorRoleSystemIds.FormApprove && x.ActorId != 0);

            // An approver is optional, but two or more is an error.
            if (approverCount > 1)
            {
                result.ErrorMessage = ModelStrings.ErrorOnlyOneApprover;
            }

            // "Assigned employee" validation
            var intervenorItemCount = this.ReferencePersonCollectionModel.Count(x => (x.Role?.SystemId == IntervenorRoleSystemIds.JurisMandatAssigne || x.Role?.SystemId == IntervenorRoleSystemIds.JurisMandatManager) && x.ActorId != 0);

            // Only matter type system id 19 requires at least one assignee or manager with a real
            // actor. The role label in the message comes from the classification, with a fixed
            // fallback text when it is not found.
            if (this.Matter.MatterTypeSystemId == 19 && intervenorItemCount == 0)
            {
                result.ErrorMessage = string.Format(
                    ModelStrings.IntervenorRoleRequired,
                    this.JurisMandatAssigneeClassification != null ? this.JurisMandatAssigneeClassification.Value.Value : "Assignée au dossier");
            }

            var jurisMandatIntervenorItems = this.ReferencePersonCollectionModel.Where(x => x.Role?.SystemId == IntervenorRoleSystemIds.JurisMandatAssigne);

            // Every assignee row must belong to an employee; an actor whose employee id lookup
            // gives 0 fails.
            if (jurisMandatIntervenorItems.Any() &&
                jurisMandatIntervenorItems.Any(x => BTEmployee.GetEmployeeIdFromActorId(x.ActorId, this.Context) == 0))
            {
                result.ErrorMessage = ModelStrings.JurisMandatIntervenorInvalid;
            }
        }

        protected override string GetClientOrSupplierNumber()
        {
            return string.Empty;
        }

        public override void SetNextNumber()
        {
            base.SetNextNumber();
            // The matter number is copied into JurisMandatId after the base numbering, so both
            // hold the same value.
            this.JurisMandatId = this.Number;
        }

        protected override void AttachData()
        {
            base.AttachData();
            // Raised so bindings re-read values that come from the newly attached matter's forms
            // and metadata.
            NotifyPropertyChanged(nameof(FormId));
            NotifyPropertyChanged("ApprovingActorId");
            NotifyPropertyChanged(nameof(OrderedClassifications));
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Dropping the cached form makes the next Save resolve it again from FormId.
            m_Form = null;
        }

        public override bool IsValid()
        {
            // As in Save, the obligatory-classification rule is switched off and not restored.
            this.Matter.Classifications.DisableObligatoryRule = true;
            return base.IsValid();
        }

        public override Core.DataObjects.Status Save()
        {
            this.Matter.Classifications.DisableObligatoryRule = true;

            if (this.m_Form == null && this.FormId.HasValue)
            {
                // The form is resolved only when FormId has a value; without one, m_Form stays
                // null and the matter is saved normally.
                this.m_Form = Singleton<FormCreator>.Instance.Create(this.FormId.Value, this.Context);
            }

            // For a guide form Save returns Ok without calling base.Save, so nothing is written
            // for the matter.
            if (this.m_Form != null && m_Form.IsGuide)
            {
                return Status.Ok;
            }

            else
            {
                return base.Save();
            }
        }
    }
}
