/*
 * Wraps an ActivityDefinition data object for editing. Most properties write through to that
 * object and raise a change notification only when the value really changes. Related models and
 * lists are built on first read and cached in fields: the tax group, fee level, classifications,
 * role links and code-type list. DetachData clears most of these caches, and setting TaxGroupId or
 * FeeLevelId drops the matching cached model so it is rebuilt from the new value. The colour uses
 * a separate enabled flag that AttachData derives from the stored colour, Save uses to clear it,
 * and IsDirty also consults. Tax group and minimum time checks are registered with the inherited
 * validation manager.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using System.Runtime;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.WorkflowTools;
using System.Linq;
using OBVATO.Classes;
using OBVATO.Core.Filter;


namespace OBVATO.Business.Model
{
    public class ActivityDefinitionModel : BusinessObjectModel
    {
        #region fields
        /// <summary>
        /// Not stored on the data object: AttachData derives it from Color, and Save uses it to
        /// decide whether Color is kept.
        /// </summary>
        private bool m_ColorEnabled;
        /// <summary>
        /// Set only by the ColorEnabled setter and ORed into IsDirty, so toggling the colour flag
        /// alone marks the model dirty even though no data field changed. A successful Save and
        /// DetachData reset it.
        /// </summary>
        private bool m_IsDirty;
        /// <summary>
        /// Cached wrapper around ActivityDef.TaxGroupType, cleared by the TaxGroupId setter and by
        /// DetachData; until then it keeps wrapping the item read first.
        /// </summary>
        private ClassificationItemModel m_TaxGroup;
        private ClassificationItemModel m_FeeLevel;
        private ClassificationItemLinkCollectionModel m_Classifications;
        /// <summary>
        /// Filled once by the CodeTypes getter and then reused on later reads.
        /// </summary>
        private List<ClassificationItem> m_CodeTypes;
        private RoleObjectLinkCollectionModel m_RoleObjectLinks;
        #endregion

        #region constructor
        public ActivityDefinitionModel(ActivityDefinition activityDef)
            : base(activityDef)
        {
        }
        #endregion

        #region properties
        public string Code
        {
            get
            {
                return ActivityDef.Code;
            }
            set
            {
                // Like the other write-through setters here, compares with the stored value first,
                // so assigning the current value raises no PropertyChanged event.
                if (ActivityDef.Code != value)
                {
                    ActivityDef.Code = value;
                    NotifyPropertyChanged("Code");
                }
            }
        }

        public LocalizableString Description
        {
            get
            {
                // A missing description is created on first read, so this getter never returns
                // null once the data object is attached.
                if (ActivityDef.Description == null)
                {
                    // The assignment happens while the data object's Tracker is paused and is
                    // resumed right after, so this side effect of a getter does not go through
                    // that tracker.
                    ActivityDef.Tracker.Pause();
                    ActivityDef.Description = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("activity_definition_description", string.Empty, null, Context);
                    ActivityDef.Tracker.Resume();
                }
                return ActivityDef.Description;
            }
        }

        public bool IsOutlay
        {
            get
            {
                return ActivityDef.IsOutlay;
            }
            set
            {
                if (ActivityDef.IsOutlay != value)
                {
                    ActivityDef.IsOutlay = value;

                    // The default minimum time is applied only when switching the flag on for a
                    // new definition. Existing definitions keep their value, and switching the
                    // flag off leaves the time unchanged.
                    if (value && IsNew) //we set the minimum time defaut only when creating a outlay anyway
                    {
                        // Assigned through the property, so DefaultMinimumTime raises its own
                        // notification before IsOutlay's is raised.
                        DefaultMinimumTime = BTActivityDefinition.GetDefaultOutlayMinimumTime();
                    }

                    NotifyPropertyChanged("IsOutlay");
                }
            }
        }

        /// <summary>
        /// Exposed as Judiciaire but backed by IsLegalFees; notifications use the name Judiciaire.
        /// </summary>
        public bool Judiciaire
        {
            get
            {
                return ActivityDef.IsLegalFees;
            }
            set
            {
                if (ActivityDef.IsLegalFees != value)
                {
                    ActivityDef.IsLegalFees = value;
                    NotifyPropertyChanged("Judiciaire");
                }
            }
        }

        /// <summary>
        /// Exposed as Amount but reads and writes the data object's Price.
        /// </summary>
        public decimal Amount
        {
            get
            {
                return ActivityDef.Price;
            }
            set
            {
                if (ActivityDef.Price != value)
                {
                    ActivityDef.Price = value;
                    NotifyPropertyChanged("Amount");
                }
            }
        }

        public bool IsActive
        {
            get
            {
                return ActivityDef.IsActive;
            }
            set
            {
                if (ActivityDef.IsActive != value)
                {
                    ActivityDef.IsActive = value;
                    NotifyPropertyChanged("IsActive");
                }
            }
        }

        public bool CanHaveLocation
        {
            get
            {
                return ActivityDef.CanHaveLocation;
            }
            set
            {
                if (ActivityDef.CanHaveLocation != value)
                {
                    ActivityDef.CanHaveLocation = value;
                    NotifyPropertyChanged("CanHaveLocation");
                }
            }
        }

        public bool IsFacturable
        {
            get
            {
                return ActivityDef.IsFacturable;
            }
            set
            {
                if (ActivityDef.IsFacturable != value)
                {
                    ActivityDef.IsFacturable = value;
                    NotifyPropertyChanged("IsFacturable");
                }
            }
        }

        public bool IsExpense
        {
            get
            {
                return ActivityDef.IsExpense;
            }
            set
            {
                if (ActivityDef.IsExpense != value)
                {
                    ActivityDef.IsExpense = value;
                    NotifyPropertyChanged("IsExpense");
                }
            }
        }

        public ClassificationItemModel TaxGroup
        {
            get
            {
                ClassificationItem taxGroup = ActivityDef.TaxGroupType;

                // The wrapper is built only when the data object has a tax group. When it has
                // none, null is returned and the check is repeated on the next read.
                if (m_TaxGroup == null && taxGroup != null)
                {
                    m_TaxGroup = new ClassificationItemModel(taxGroup);
                }

                return m_TaxGroup;
            }
        }

        public int? TaxGroupId
        {
            get
            {
                return ActivityDef.TaxGroupTypeId;
            }
            set
            {
                if (ActivityDef.TaxGroupTypeId != value)
                {
                    ActivityDef.TaxGroupTypeId = value;
                    // Dropping the cached wrapper makes the next TaxGroup read wrap the item for
                    // the new id; raising both names lets bindings on either property refresh.
                    m_TaxGroup = null;
                    NotifyPropertyChanged("TaxGroupId");
                    NotifyPropertyChanged("TaxGroup");
                }
            }
        }

        public ClassificationItemModel FeeLevel
        {
            get
            {
                ClassificationItem feeLevel = ActivityDef.FeeLevel;

                if (m_FeeLevel == null && feeLevel != null)
                {
                    m_FeeLevel = new ClassificationItemModel(feeLevel);
                }

                return m_FeeLevel;
            }
        }

        public int? FeeLevelId
        {
            get
            {
                return ActivityDef.FeeLevelId;
            }
            set
            {
                if (ActivityDef.FeeLevelId != value)
                {
                    ActivityDef.FeeLevelId = value;
                    m_FeeLevel = null;
                    NotifyPropertyChanged("FeeLevelId");
                    NotifyPropertyChanged("FeeLevel");
                }
            }
        }

        public string GLAccountNumber
        {
            get
            {
                GLAccount glAccount = ActivityDef.GLAccount;
                // Returns an empty string rather than null when no account is linked.
                return (glAccount != null) ? ActivityDef.GLAccount.Number : string.Empty;
            }
        }

        public string GLAccountName
        {
            get
            {
                GLAccount glAccount = ActivityDef.GLAccount;
                // Also falls back to an empty string when the account exists but has no Name.
                return (glAccount != null && glAccount.Name != null) ? ActivityDef.GLAccount.Name.Value : string.Empty;
            }
        }

        public int? GLAccountId
        {
            get
            {
                return ActivityDef.GLAccountId;
            }
            set
            {
                if (ActivityDef.GLAccountId != value)
                {
                    ActivityDef.GLAccountId = value;
                    NotifyPropertyChanged("GLAccountId");
                    NotifyPropertyChanged("GLAccountNumber");
                }
            }
        }

        public string ExpenseGLAccountNumber
        {
            get
            {
                GLAccount glAccount = ActivityDef.ExpenseGLAccount;
                return (glAccount != null) ? ActivityDef.ExpenseGLAccount.Number : string.Empty;
            }
        }

        public string ExpenseGLAccountName
        {
            get
            {
                GLAccount glAccount = ActivityDef.ExpenseGLAccount;
                return (glAccount != null && glAccount.Name != null) ? ActivityDef.ExpenseGLAccount.Name.Value : string.Empty;
            }
        }

        public int? ExpenseGLAccountId
        {
            get
            {
                return ActivityDef.ExpenseGLAccountId;
            }
            set
            {
                if (ActivityDef.ExpenseGLAccountId != value)
                {
                    ActivityDef.ExpenseGLAccountId = value;
                    NotifyPropertyChanged("ExpenseGLAccountId");
                    NotifyPropertyChanged("ExpenseGLAccountNumber");
                }
            }
        }

        public ClassificationItemLinkCollectionModel Classifications
        {
            get
            {
                if (m_Classifications == null)
                {
                    // Wraps ActivityDef.Classifications once; DetachData clears the cache so a
                    // later attach wraps the new data's list.
                    m_Classifications = new ClassificationItemLinkCollectionModel(ActivityDef.Classifications);
                }
                return m_Classifications;
            }
        }

        public decimal DefaultMinimumTime
        {
            get
            {
                return ActivityDef.DefaultMinimumTime;
            }
            set
            {
                if (ActivityDef.DefaultMinimumTime != value)
                {
                    ActivityDef.DefaultMinimumTime = value;
                    NotifyPropertyChanged("DefaultMinimumTime");
                }
            }
        }

        public bool CanSyncWithClientMail
        {
            get
            {
                return ActivityDef.CanBeSynchWithClientMail;
            }
            set
            {
                if (ActivityDef.CanBeSynchWithClientMail != value)
                {
                    ActivityDef.CanBeSynchWithClientMail = value;
                    NotifyPropertyChanged("CanSyncWithClientMail");
                }
            }
        }
        public bool AppearOnFiltersList
        {
            get
            {
                return ActivityDef.AppearOnFilterList;
            }
            set
            {
                if (ActivityDef.AppearOnFilterList != value)
                {
                    ActivityDef.AppearOnFilterList = value;
                    NotifyPropertyChanged("AppearOnFiltersList");
                }
            }
        }

        public int? CodeTypeId
        {
            get => ActivityDef.CodeTypeId;
            set
            {
                if (ActivityDef.CodeTypeId != value)
                {
                    ActivityDef.CodeTypeId = value;
                    NotifyPropertyChanged("CodeTypeId");
                }
            }
        }

        public List<ClassificationItem> CodeTypes
        {
            get
            {
                if (m_CodeTypes == null)
                {
                    
                    // When this lookup returns null, m_CodeTypes stays null, so the getter returns
                    // null and repeats the lookup on its next call.
                    ClassificationDef codeTypes = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.ActivityDefTypes, false);

                    if (codeTypes != null)
                    {
                        m_CodeTypes = codeTypes.Items.GetRecursiveList();
                        // lorsqu'on veut edit un element inactif
                        if (ActivityDef.CodeType != null && !m_CodeTypes.Any(x => x.Id == ActivityDef.CodeTypeId))
                        {
                            // Appends the definition's current code type when its id is absent
                            // from the loaded list, so a selection bound to CodeTypeId still finds
                            // its item. For example, a current code type with id 7 that is not
                            // among the loaded items is added at the end.
                            m_CodeTypes.Add(ActivityDef.CodeType);
                        }
                    }
                }
                return m_CodeTypes;
            }
        }

        public bool ColorEnabled
        {
            get { return m_ColorEnabled; }
            set
            {
                if (m_ColorEnabled != value)
                {
                    m_ColorEnabled = value;
                    // Marks the model dirty and raises IsDirty because this flag is not a data
                    // field. Color itself is not cleared here; only Save clears it.
                    m_IsDirty = true;
                    NotifyPropertyChanged("ColorEnabled");
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        public string Color
        {
            get => ActivityDef.Color;
            set
            {
                if (ActivityDef.Color != value)
                {
                    ActivityDef.Color = value;
                    NotifyPropertyChanged("Color");
                }
            }
        }

        public RoleObjectLinkCollectionModel RoleObjectLinks
        {
            get
            {
                if (m_RoleObjectLinks == null)
                {
                    // Wraps ActivityDef.RoleObjectLinks once; DetachData resets the cache.
                    m_RoleObjectLinks = new RoleObjectLinkCollectionModel(ActivityDef.RoleObjectLinks);
                }
                return m_RoleObjectLinks;
            }
        }

        /// <summary>
        /// Gets or sets the activity changes hook def.
        /// </summary>
        public WebHookDef ActivityChangesHookDef
        {
            get
            {
                return ActivityDef.ActivityChangesHookDef;
            }
            set
            {
                if (ActivityDef.ActivityChangesHookDef != value)
                {
                    ActivityDef.ActivityChangesHookDef = value;
                    NotifyPropertyChanged("ActivityChangesHookDef");
                }
            }
        }
        #endregion

        /// <summary>
        /// Determines whether activities already use this activity definition.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if at least one activity uses this definition; otherwise, <c>false</c>.
        /// </returns>
        public bool IsFacturableReadOnly()
        {
            // Each call builds a new collection and counts activities with a single equality
            // criterion on ActivityDefinitionId against this model's Id; the result is not cached.
            ActivityCollection activities = new ActivityCollection(Context);

            return activities.QueryCount(new Criterion(EventEntity.Activity, ActivityAttributes.ActivityDefinitionId, Id, Criterion.Operators.Equal)) > 0;
        }

        public override Status Save()
        {
            // A disabled colour is cleared through the Color property before saving, so the saved
            // data holds no colour, and Color raises its own notification.
            if (!ColorEnabled)
            {
                Color = null;
            }

            Status status = base.Save();
            // The local dirty flag is reset only on Status.OK, so after a failed save IsDirty
            // stays true if the colour flag was toggled.
            if (status == Status.OK)
            {
                m_IsDirty = false;
            }
            // Raised whatever the status, with a null name, which by the INotifyPropertyChanged
            // convention tells listeners that every property may have changed.
            NotifyPropertyChanged(null);
            return status;
        }

        /// <summary>
        /// Every data-backed property goes through this cast; when Data is not an
        /// ActivityDefinition it yields null, and those property accessors then throw a
        /// NullReferenceException.
        /// </summary>
        internal OBVATO.Core.DataObjects.ActivityDefinition ActivityDef
        {
            get
            {
                return Data as OBVATO.Core.DataObjects.ActivityDefinition;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is dirty.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is dirty; otherwise, <c>false</c>.
        /// </value>
        public override bool IsDirty
        {
            get
            {
                // True when either the inherited tracking reports a change or the colour flag was
                // toggled since the last successful save or detach.
                return base.IsDirty || m_IsDirty;
            }
        }

        /// <summary>
        /// Attachs the BO to the model.
        /// </summary>
        protected override void AttachData()
        {
            base.AttachData();
            // A null or empty stored colour means the colour is disabled. The field is set
            // directly, so attaching does not mark the model dirty.
            m_ColorEnabled = !string.IsNullOrEmpty(Color);
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Resets the local dirty flag and the cached wrappers so a later attach rebuilds them
            // from the new data.
            m_IsDirty = false;
            m_Classifications = null;
            m_RoleObjectLinks = null;
            m_TaxGroup = null;
            m_FeeLevel = null;
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Validators are keyed by property name, so each runs when its property is validated.
            ValidationManager.Register("TaxGroupId", ValidateTaxGroup);
            ValidationManager.Register("DefaultMinimumTime", ValidateDefaultMinimumTime);
        }

        private void ValidateTaxGroup(ValidationResult result)
        {
            // A tax group is required only for facturable definitions; an id of 0 counts as
            // missing, the same as null.
            if (IsFacturable && (!TaxGroupId.HasValue || TaxGroupId.Value == 0))
                result.ErrorMessage = ModelStrings.ErrTaxGroupUndefined;
        }

        private void ValidateDefaultMinimumTime(ValidationResult result)
        {
            // Only negative values are rejected; zero is accepted.
            if (DefaultMinimumTime < 0)
            {
                result.ErrorMessage = ModelStrings.InvalidDefaultMinimumTime;
            }
        }

        protected override bool CanDelete()
        {
            // Definitions with a SystemId above 0 can never be deleted; all others defer to the
            // base rule.
            if (ActivityDef.SystemId > 0)
            {
                return false;
            }
            else
            {
                return base.CanDelete();
            }
        }

        private void ValidateIsOutlay(ValidationResult x)
        {
            // Delegates to the data object's own outlay check and does nothing when no
            // ActivityDefinition is attached.
            if ( ActivityDef != null)
                ActivityDef.ValidateIsOutlay( x );
        }
    }
}
