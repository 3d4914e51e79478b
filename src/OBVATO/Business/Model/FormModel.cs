/*
 * Wraps a Form data object for editing. Most properties read and write a field of the underlying
 * Form and raise a change notification only when the value really changes. Data that needs a query
 * is loaded on first access and then cached in fields; this covers matter usage, question links,
 * group dependencies, intervenor roles, and the available groups and classifications. Save writes
 * the edited intervenor role models back into the Form, saves it through the base model and then
 * saves the group dependencies. Validators registered with the ValidationManager, together with
 * per-question and per-role checks, cover edits to forms in use, overlapping date ranges and the
 * approver options.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData.Matter;
using OBVATO.Core.SearchEngine;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using System;
using OBVATO.Core.Display;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Edit model for a Form, which it reaches through the base model's Data via the internal Form
    /// property.
    /// </summary>
    public class FormModel : BusinessObjectModel
    {
        /// <summary>
        /// Built for the current FormGroupId and reset to null whenever FormGroupId changes, so the
        /// next read rebuilds it for the new group.
        /// </summary>
        private FormDependencyFormModel m_FormDependencies;
        /// <summary>
        /// Wraps Form.IntervenorRoles.Roles; changes made here reach the Form only when Save runs.
        /// </summary>
        private ObservableItemCollection<FormIntervenorRolesItemModel> m_IntervenorRole;
        private List<ClassificationItem> m_AvailableIntervenorRoleClassifications;
        private IEnumerable<KeyValuePair<int, string>> m_AvailableFormGroups;
        private Context m_Context;
        private FormItemLinkCollectionModel m_Questions;

        /// <summary>
        /// Null means not yet computed; once set, it is never cleared for this instance.
        /// </summary>
        private bool? m_IsUsedInMatters;
        /// <summary>
        /// Cached for IsPublic and reloaded when its Id no longer matches FormGroupId.
        /// </summary>
        private FormGroup m_FormGroup;

        public FormModel(Form form) : base(form)
        {
            // The form must be non-null, since its Context is read after the base constructor has
            // run.
            m_Context = form.Context;
        }

        public void RepeatForm(FormMatterModel matterModel)
        {
            Form newFormData = Singleton<FormCreator>.Instance.Create(Form.Id, this.Context);
        }

        public bool IsUsedInMatters
        {
            get
            {
                // The result is computed once per model, so matters that start using the form
                // later are not seen by this instance.
                if (m_IsUsedInMatters == null)
                {
                    JurisMandatModule jurisMandatModule = JurisMandatModule.GetJurisMandatModule(Context);
                    // A missing module is treated like production mode, so only an existing module
                    // in dev mode skips the query.
                    if(jurisMandatModule is null || !jurisMandatModule.IsDevMode)
                    {
                        MatterFormCollection matterFormCollection = new MatterFormCollection(Context);
                        // Id > 0 short-circuits, so a form with Id 0 or below reports false
                        // without running the count query over MatterForm rows with this FormId.
                        m_IsUsedInMatters = Id > 0 && matterFormCollection.QueryCount(new Criterion(BusinessEntity.MatterForm, MatterFormAttributes.FormId, Id)) > 0;
                    }
                    else
                    {
                        m_IsUsedInMatters = false;
                    }
                }
                return m_IsUsedInMatters.Value;
            }
        }

        public bool IsDesignMode { get; set; }

        public LocalizableString Name
        {
            get
            {
                // The getter creates an empty localizable name under the "form_name" key and
                // stores it on the Form, so callers never see null; this write raises no change
                // notification.
                if (Form.Name == null)
                    Form.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("form_name", string.Empty, null, Context, false);
                return Form.Name;
            }
            set
            {
                if (Form.Name != value)
                {
                    Form.Name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }

        public FormItemLinkCollectionModel Questions
        {
            get
            {
                if (m_Questions == null)
                {
                    // Built on first access over Form.Items and reused afterwards; replacing
                    // Form.Items later does not rebuild it.
                    m_Questions = new FormItemLinkCollectionModel(Form.Items);
                }
                return m_Questions;
            }
        }

        public FormDependencyFormModel FormDependencies
        {
            get
            {
                // Reading FormGroupId here may itself assign the first available group when the
                // Form still has 0.
                if (m_FormDependencies == null && FormGroupId != 0)
                {
                    FormGroup formGroup = Singleton<FormGroupCreator>.Instance.Create(FormGroupId, Context);
                    if(formGroup != null)
                    {
                        // The dependency model gets the group and the raw Form, and loads its
                        // collection at once, so later reads return already loaded data.
                        m_FormDependencies = new FormDependencyFormModel(formGroup, this.GetData() as Form);
                        m_FormDependencies.LoadFormDependencyCollection();
                    }
                    else
                    {
                        // An unknown group id is reset to 0 and the property returns null; the
                        // setter also clears the cache, and a later read of FormGroupId may again
                        // choose the first available group.
                        FormGroupId = 0;
                    }
                }
                return m_FormDependencies;
            }
        }

        public bool ApprovalRequired
        {
            get { return Form.ApprovalRequired; }
            set
            {
                if (Form.ApprovalRequired != value)
                {
                    Form.ApprovalRequired = value;
                    NotifyPropertyChanged("ApprovalRequired");
                }
            }
        }

        public int? FormMatterTypeId
        {
            get { return Form.MatterTypeId; }
            set
            {
                if (Form.MatterTypeId != value)
                {
                    Form.MatterTypeId = value;
                    NotifyPropertyChanged("FormMatterTypeId");
                }
            }
        }

        public bool IsGuide
        {
            get { return Form.IsGuide; }
            set
            {
                if (Form.IsGuide != value)
                {
                    Form.IsGuide = value;
                    NotifyPropertyChanged("IsGuide");
                }
            }
        }

        public bool NoApproverSelection
        {
            get { return Form.NoApproverSelection; }
            set
            {
                if (Form.NoApproverSelection != value)
                {
                    Form.NoApproverSelection = value;
                    NotifyPropertyChanged("NoApproverSelection");
                    // Turning this flag off clears ApproverId. Setting ApproverId to null does not
                    // touch this flag again, so the two setters cannot loop.
                    if(!value)
                    {
                        ApproverId = null;
                    }
                }
            }
        }

        public string MatterDescription
        {
            get
            {
                return Form.MatterDescription;
            }
            set
            {
                if (Form.MatterDescription != value)
                {
                    Form.MatterDescription = value;
                    NotifyPropertyChanged("MatterDescription");
                }
            }
        }

        public string MainMatterDescription
        {
            get
            {
                return Form.MainMatterDescription;
            }
            set
            {
                if (Form.MainMatterDescription != value)
                {
                    Form.MainMatterDescription = value;
                    NotifyPropertyChanged("MainMatterDescription");
                }
            }
        }

        public DateTime? Start
        {
            get
            {
                return Form.Start;
            }
            set
            {
                if (Form.Start != value)
                {
                    Form.Start = value;
                    NotifyPropertyChanged("Start");
                }
            }
        }

        public DateTime? End
        {
            get
            {
                return Form.End;
            }
            set
            {
                if (Form.End != value)
                {
                    Form.End = value;
                    NotifyPropertyChanged("End");
                }
            }
        }

        public bool Repititive
        {
            get { return Form.Repititive; }
            set
            {
                if (Form.Repititive != value)
                {
                    Form.Repititive = value;
                    NotifyPropertyChanged("Repititive");
                }
            }
        }

        public ObservableItemCollection<FormIntervenorRolesItemModel> IntervenorRoles
        {
            get
            {
                if (m_IntervenorRole == null)
                {
                    // If the Form has no role container or no role list, the model starts with an
                    // empty collection.
                    if(Form.IntervenorRoles == null || Form.IntervenorRoles.Roles == null)
                    {
                        m_IntervenorRole = new ObservableItemCollection<FormIntervenorRolesItemModel>();
                    }
                    else
                    {
                        // Each stored role gets its own item model sharing this model's Context.
                        List<FormIntervenorRolesItemModel> roles = Form.IntervenorRoles.Roles.Select(x => new FormIntervenorRolesItemModel(x, Context)).ToList();
                        m_IntervenorRole = new ObservableItemCollection<FormIntervenorRolesItemModel>(roles);
                    }
                }
                return m_IntervenorRole;
            }
            set
            {
                // Replacing the collection only swaps the cached wrapper; the Form's roles are
                // rebuilt from it in Save.
                if (m_IntervenorRole != value)
                {
                    m_IntervenorRole = value;
                    NotifyPropertyChanged("IntervenorRoles");
                }
            }
        }

        public List<ClassificationItem> AvailableIntervenorRoleClassifications
        {
            get
            {
                if (m_AvailableIntervenorRoleClassifications == null)
                {
                    // The list is replaced on the next line by the items of the IntervenorRole
                    // classification definition, loaded once per model.
                    m_AvailableIntervenorRoleClassifications = new List<ClassificationItem>();
                    ClassificationDef def = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.IntervenorRole, false);
                    m_AvailableIntervenorRoleClassifications = def.Items.ToList();
                }
                return m_AvailableIntervenorRoleClassifications;
            }
        }

        public int FormGroupId
        {
            get
            {
                // A Form.FormGroupId of 0 counts as unset. When any groups exist, it is replaced
                // on read by the first loaded group, which makes a getter write to the Form.
                if (Form.FormGroupId == 0 && AvailableFormGroups.Any())
                {
                    Form.FormGroupId = AvailableFormGroups.First().Key;
                }
                return Form.FormGroupId;
            }
            set
            {
                // The comparison reads the getter, so it may first apply the default group before
                // checking the new value.
                if (FormGroupId != value)
                {
                    Form.FormGroupId = value;
                    // Dropping the cached dependencies forces FormDependencies to rebuild for the
                    // new group.
                    m_FormDependencies = null;
                    NotifyPropertyChanged("FormGroupId");
                }
            }
        }

        public bool HideDescription
        {
            get
            {
                return Form.HideDescription;
            }
            set
            {
                if (Form.HideDescription != value)
                {
                    Form.HideDescription = value;
                    NotifyPropertyChanged("HideDescription");
                }
            }
        }

        public bool DisplayMatterNumber
        {
            get
            {
                return Form.DisplayMatterNumber;
            }
            set
            {
                if (Form.DisplayMatterNumber != value)
                {
                    Form.DisplayMatterNumber = value;
                    NotifyPropertyChanged("DisplayMatterNumber");
                }
            }
        }

        public Actor ApproverRef
        {
            get { return Form.ApproverRef; }
            set
            {
                if (Form.ApproverRef != value)
                {
                    Form.ApproverRef = value;
                    NotifyPropertyChanged("ApproverRef");
                    // Assigning a non-null approver sets NoApproverSelection to true; clearing the
                    // approver leaves that flag as it is.
                    if (value != null)
                    {
                        NoApproverSelection = true;
                    }
                }
            }
        }

        public int? ApproverId
        {
            get { return Form.ApproverId; }
            set
            {
                if (Form.ApproverId != value)
                {
                    Form.ApproverId = value;
                    NotifyPropertyChanged("ApproverId");
                    // ApproverRef is notified as well, so bindings to it refresh whenever the id
                    // changes.
                    NotifyPropertyChanged("ApproverRef");
                    // Example: setting ApproverId to 5 also sets NoApproverSelection to true,
                    // whose setter does not touch ApproverId for a true value.
                    if (value.HasValue)
                    {
                        NoApproverSelection = true;
                    }
                }
            }
        }

        public IEnumerable<KeyValuePair<int, string>> AvailableFormGroups
        {
            get
            {
                if (m_AvailableFormGroups == null)
                {
                    // All form groups are loaded once and turned into (Id, localized name value)
                    // pairs, and the list keeps the load order. The first pair is the default that
                    // FormGroupId falls back to.
                    FormGroupCollection formGroups = new FormGroupCollection(this.Context);
                    formGroups.Load();
                    m_AvailableFormGroups = formGroups.Select(x => new KeyValuePair<int, string>(x.Id, x.Name.Value)).ToList();
                }
                return m_AvailableFormGroups;
            }
        }

        public override Status Save()
        {
            // Reading IntervenorRoles here builds the wrapper if it was never accessed. Either
            // branch then replaces Form.IntervenorRoles with a new container that holds the roles
            // of the current item models. An empty collection is saved as an empty list.
            if (IntervenorRoles.Count > 0 && (Form.IntervenorRoles == null || Form.IntervenorRoles.Roles == null))
            {
                Form.IntervenorRoles = new FormIntervenorRoles();
                Form.IntervenorRoles.Roles = IntervenorRoles.Select(x => x.FormIntervenorRole).ToList();
            }
            else
            {
                FormIntervenorRoles roles = new FormIntervenorRoles();
                roles.Roles = IntervenorRoles.Select(x => x.FormIntervenorRole).ToList();
                Form.IntervenorRoles = roles;
            }

            // The Form is saved first; if that fails, its status is returned and the dependencies
            // are not saved.
            Status status = base.Save();
            if (status != Status.Ok) return status;
            // If there are no dependencies because the group is 0 or unknown, the Ok status of the
            // form save is returned.
            return FormDependencies?.Save() ?? status;
        }

        public override bool IsValid()
        {
            bool isValid = base.IsValid();

            
            // Question links are not validated in design mode.
            if (!IsDesignMode && !Questions.IsValid())
            {
                isValid = false;
            }

            // Every row is validated without stopping at the first failure, so each row's own
            // validation state is evaluated.
            foreach (FormIntervenorRolesItemModel row in IntervenorRoles)
            {
                if (!row.IsValid())
                {
                    isValid = false;
                }
            }

            return isValid;
        }

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            // This bullet prefix indents the question errors under the form's own messages.
            string tabulation = "      • ";
            base.FillErrorMsg(errors, errorLevel);
            // The questions collection always adds one entry here, whatever GetCollectionErrorMsg
            // returns for a valid collection.
            errors.Add(Questions.GetCollectionErrorMsg(Questions.Name, tabulation, errorLevel));

            foreach (FormIntervenorRolesItemModel row in IntervenorRoles)
            {
                errors.AddRange(row.ValidationManager.GetErrorMessages());                
            }
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // The keys passed here name the validators registered with the ValidationManager; each
            // validator reports through result.ErrorMessage.
            ValidationManager.Register("IsUsedInMatters", ValidateIsUsedInMatters);
            ValidationManager.Register("DateRange", ValidateDateRange);
            ValidationManager.Register("ApprovalRequired", ValidateApprovalRequired);
        }

        private void ValidateIsUsedInMatters(ValidationResult result)
        {
            if(IsUsedInMatters)
            {
                // Editing questions is rejected only once the form is used in matters; unchanged
                // question links pass.
                if (Questions.Any(x => x.IsDirty))
                {
                    result.ErrorMessage = CoreStrings.ErrorFormInUse;
                }
            }
        }

        private void ValidateDateRange(ValidationResult result)
        {
            // Start and End may be null; the range is compared with those of other forms in the
            // same group.
            DateRange currentRange = new DateRange(Start, End);
            if(FormDependencies != null)
            {
                // Each dependency selection yields an int array. The forms of the same group with
                // those values are fetched, and any other form whose range touches this one is a
                // conflict.
                foreach(int[] values in FormDependencies.GetSelections().Select(x => x.Values))
                {
                    IEnumerable<Form> forms = BTForm.GetForms(Context, FormGroupId, values);
                    // Comparing Ids excludes the form itself, so a saved form does not conflict
                    // with its own stored dates.
                    Form match = forms.FirstOrDefault(x => x.Id != Id && new DateRange(x.Start, x.End).IsTouching(currentRange, false, true));

                    if(match != null)
                    {
                        // The message names the conflicting form and shows its dates in the
                        // application date format. A missing start or end is shown with the
                        // empty-filter label.
                        result.ErrorMessage = string.Format(CoreStrings.ErrorFormDateRangeConflict, 
                            match.Name.Value, 
                            match.Start == null ? CoreStrings.EmptyFilterItemName : match.Start.Value.ToString(Context.ApplicationSettings.DateFormat), 
                            match.End == null ? CoreStrings.EmptyFilterItemName : match.End.Value.ToString(Context.ApplicationSettings.DateFormat));
                        // Only the first conflict found is reported.
                        return;
                    }
                }
            }
        }

        private void ValidateApprovalRequired(ValidationResult result)
        {
            // Rule one: approval is required, no approver is set (null and 0 both count as none)
            // and NoApproverSelection is true. The message wording depends on whether the group is
            // public.
            if(ApprovalRequired && ApproverId.GetValueOrDefault() == 0 && NoApproverSelection)
            {
                result.ErrorMessage = IsPublic() ? ModelStrings.ErrorInvalidApproverOptionsForPublicForm : ModelStrings.ErrorInvalidApproverOptions;
            }
            // Rule two applies to public groups whenever NoApproverSelection is false, even when
            // no approval is required. If both rules match, its message overwrites that of rule
            // one.
            if(!NoApproverSelection && IsPublic())
            {
                result.ErrorMessage = ModelStrings.ErrorInvalidApproverOptionsForPublicForm;
            }
        }

        private bool IsPublic()
        {
            // The cached group is reused only while its Id equals FormGroupId, and reading
            // FormGroupId may apply the default group first.
            if(m_FormGroup == null || m_FormGroup.Id != FormGroupId)
            {
                m_FormGroup = Singleton<FormGroupCreator>.Instance.Create(FormGroupId, Context);
            }
            if(m_FormGroup != null)
            {
                return m_FormGroup.IsPublic;
            }
            // A group that cannot be created counts as not public.
            return false;
        }

        internal Form Form
        {
            // Returns null when the base Data is not a Form, and most properties above dereference
            // it without a check.
            get { return Data as Form; }
        }
    }
}
