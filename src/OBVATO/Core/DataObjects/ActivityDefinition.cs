using System;
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using System.Linq;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A kind of activity (an activity code): its code and localized description, whether its
    /// activities are billed (IsFacturable), are outlays rather than time (IsOutlay), are taxed and
    /// by which tax group type, its price (a fixed fee, or the unit price of an outlay), its fee
    /// level, and the accounts its billing is booked to.
    /// </summary>
    public class ActivityDefinition : BusinessObject, IClassificableObject
    {
        private LocalizableString m_Description;
        private LazyBusinessObject<ActivityDefinition> m_Parent;
        private LazyBusinessObject<GLAccount> m_GLAccount;
        private LazyBusinessObject<GLAccount> m_ExpenseGLAccount;
        private LazyBusinessObject<ClassificationItem> m_TaxGroupType;
        private LazyBusinessObject<ClassificationItem> m_CodeType;
        private LazyBusinessObject<ClassificationItem> m_FeeLevel;
        private LazyBusinessObjectCollection<ClassificationItemLinkCollection> m_Classifications;
        private LazyBusinessObjectCollection<RoleObjectLinkCollection> m_RoleObjectLinks;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;

        /// <summary>
        /// The entity the activity definitions are stored under.
        /// </summary>
        public static Enum Entity
        {
            get { return EventEntity.ActivityDefinition; }
        }

        public ActivityDefinition(Context context = null) : base(context)
        {
        }

        public ActivityDefinition(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ActivityDefinition(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Parent = new LazyBusinessObject<ActivityDefinition>(Singleton<ActivityDefinitionCreator>.Instance, this, ActivityDefinitionAttributes.ParentId, false, Context);
            m_GLAccount = new LazyBusinessObject<GLAccount>(Singleton<GLAccountCreator>.Instance, this, ActivityDefinitionAttributes.GLAccountId, false, Context);
            m_ExpenseGLAccount = new LazyBusinessObject<GLAccount>(Singleton<GLAccountCreator>.Instance, this, ActivityDefinitionAttributes.ExpenseGLAccountId, false, Context);
            m_TaxGroupType = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, ActivityDefinitionAttributes.TaxGroupTypeId, false, Context);
            m_CodeType = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, ActivityDefinitionAttributes.CodeType, false, Context);
            m_FeeLevel = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, ActivityDefinitionAttributes.FeeLevelId, false, Context);
            m_Classifications = CreateLazyDependency(Singleton<ClassificationItemLinkCollectionCreator>.Instance, ClassificationItemLinkAttributes.ObjectId);
            m_RoleObjectLinks = CreateLazyDependency(Singleton<RoleObjectLinkCollectionCreator>.Instance, RoleObjectLinkAttributes.ObjectId);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register(nameof(IsOutlay), ValidateIsOutlay);
        }

        /// <summary>
        /// A kind that activities already use keeps being an outlay or not: their amounts are
        /// computed one way or the other.
        /// </summary>
        public void ValidateIsOutlay(ValidationResult result)
        {
            if (IsNew || !HasAttributeChanged(ActivityDefinitionAttributes.IsOutlay))
                return;

            ActivityCollection activities = new ActivityCollection(Context);
            if (activities.QueryCount(new Criterion(EventEntity.Activity, ActivityAttributes.DefinitionId, Id, Criterion.Operators.Equal)) > 0)
                result.ErrorMessage = CoreStrings.ErrActivityDefinitionOutlayInUse;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAActivityDefinition(Context.Storage);
        }

        /// <summary>
        /// Texts edited through the object are written to their string list before it is saved.
        /// </summary>
        public override Status DoSave()
        {
            Status status = m_Description.SaveIfEdited(Context, ListTypeNames.ActivityDefinitionDescription);
            return status == Status.Success ? base.DoSave() : status;
        }

        public override string ToString()
        {
            return Description == null ? (Code ?? string.Empty) : Code + " - " + Description.Value;
        }

        public string Code
        {
            get { return Attributes[ActivityDefinitionAttributes.Code] as string; }
            set { SetAttribute(ActivityDefinitionAttributes.Code, value); }
        }

        /// <summary>
        /// The description, a localizable string of the "activity_definition_description" list.
        /// </summary>
        public LocalizableString Description
        {
            get
            {
                if (m_Description == null && Attributes[ActivityDefinitionAttributes.Description] != null)
                    m_Description = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.ActivityDefinitionDescription, Convert.ToInt32(Attributes[ActivityDefinitionAttributes.Description]), Context);
                return m_Description;
            }
            set { SetAttribute(ActivityDefinitionAttributes.Description, value, ref m_Description); }
        }

        /// <summary>
        /// The system kind of a definition the program creates and uses itself (0: a user's).
        /// </summary>
        /// <summary>
        /// True for a kind the program created (it has a system id).
        /// </summary>
        public bool IsSystem
        {
            get { return SystemId.GetValueOrDefault() != 0; }
        }

        public int? SystemId
        {
            get { return Attributes[ActivityDefinitionAttributes.SystemId] == null ? (int?)null : Convert.ToInt32(Attributes[ActivityDefinitionAttributes.SystemId]); }
            set { SetNullableAttribute(ActivityDefinitionAttributes.SystemId, value); }
        }

        public bool IsFacturable
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.IsFacturable]); }
            set { SetAttribute(ActivityDefinitionAttributes.IsFacturable, value); }
        }

        public bool CanBeSynchWithOutlook
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.CanBeSynchWithOutlook]); }
            set { SetAttribute(ActivityDefinitionAttributes.CanBeSynchWithOutlook, value); }
        }

        /// <summary>
        /// The activities of this kind are sent to the client's mail calendar.
        /// </summary>
        public bool CanBeSynchWithClientMail
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.CanBeSyncWithClientMail]); }
            set { SetAttribute(ActivityDefinitionAttributes.CanBeSyncWithClientMail, value); }
        }

        public bool CanHaveLocation
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.CanHaveLocation]); }
            set { SetAttribute(ActivityDefinitionAttributes.CanHaveLocation, value); }
        }

        public bool IsActive
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.IsActive]); }
            set { SetAttribute(ActivityDefinitionAttributes.IsActive, value); }
        }

        public bool IsTaxable
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.IsTaxable]); }
            set { SetAttribute(ActivityDefinitionAttributes.IsTaxable, value); }
        }

        public bool IsOutlay
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.IsOutlay]); }
            set { SetAttribute(ActivityDefinitionAttributes.IsOutlay, value); }
        }

        public bool IsLegalFees
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.IsLegalFees]); }
            set { SetAttribute(ActivityDefinitionAttributes.IsLegalFees, value); }
        }

        public int? ParentId
        {
            get { return Attributes[ActivityDefinitionAttributes.ParentId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityDefinitionAttributes.ParentId, value))
                {
                    m_Parent.Reset();
                    NotifyPropertyChanged(nameof(Parent));
                }
            }
        }

        public ActivityDefinition Parent
        {
            get { return m_Parent.Value; }
            set { SetObjectProperty(nameof(Parent), m_Parent, value); }
        }

        /// <summary>
        /// The fixed fee of a time activity, or the unit price of an outlay.
        /// </summary>
        public decimal Price
        {
            get { return Convert.ToDecimal(Attributes[ActivityDefinitionAttributes.Price]); }
            set { SetAttribute(ActivityDefinitionAttributes.Price, value); }
        }

        /// <summary>
        /// The level of the fees the time of this kind is billed at.
        /// </summary>
        public int? FeeLevelId
        {
            get { return Attributes[ActivityDefinitionAttributes.FeeLevelId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityDefinitionAttributes.FeeLevelId, value))
                {
                    m_FeeLevel.Reset();
                    NotifyPropertyChanged(nameof(FeeLevel));
                }
            }
        }

        /// <summary>
        /// The fee level (an item of the fee level classification) of the kind's time.
        /// </summary>
        public ClassificationItem FeeLevel
        {
            get { return m_FeeLevel.Value; }
            set { SetObjectProperty(nameof(FeeLevel), m_FeeLevel, value); }
        }

        public ClassificationItemLinkCollection Classifications
        {
            get { return m_Classifications.Value; }
        }

        /// <summary>
        /// The roles that may see the activities of this kind (none: everybody).
        /// </summary>
        public RoleObjectLinkCollection RoleObjectLinks
        {
            get { return m_RoleObjectLinks.Value; }
        }

        public MetaDataCollection MetaDataCollection
        {
            get { return m_MetaDataCollection.Value; }
        }

        /// <summary>
        /// The web hook called when an activity of this kind is created, modified or deleted,
        /// kept in the kind's meta data (none: no call).
        /// </summary>
        public WebHookDef ActivityChangesHookDef
        {
            get { return MetaDataCollection.Select(x => x.MetaDataObject).OfType<WebHookDef>().FirstOrDefault(); }
            set
            {
                MetaData current = MetaDataCollection.FirstOrDefault(x => x.MetaDataObject is WebHookDef);
                if (current != null)
                {
                    if (value == null)
                        MetaDataCollection.Remove(current);
                    else
                        current.MetaDataObject = value;
                }
                else if (value != null)
                {
                    MetaDataCollection.Add(new MetaData(Context) { ObjectClassId = ClassId, ObjectId = Id, MetaDataObject = value });
                }
                IsDirty = true;
                NotifyPropertyChanged(nameof(ActivityChangesHookDef));
            }
        }

        public bool IsFlateRate
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.IsFlateRate]); }
            set { SetAttribute(ActivityDefinitionAttributes.IsFlateRate, value); }
        }

        /// <summary>
        /// The activities of this kind are totalled on one line of the invoice.
        /// </summary>
        public bool Aggregate
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.Aggregate]); }
            set { SetAttribute(ActivityDefinitionAttributes.Aggregate, value); }
        }

        public int? GLAccountId
        {
            get { return Attributes[ActivityDefinitionAttributes.GLAccountId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityDefinitionAttributes.GLAccountId, value))
                {
                    m_GLAccount.Reset();
                    NotifyPropertyChanged(nameof(GLAccount));
                }
            }
        }

        /// <summary>
        /// The revenue account the billing of this kind is booked to (none: the system account of
        /// fees or outlays).
        /// </summary>
        public GLAccount GLAccount
        {
            get { return m_GLAccount.Value; }
            set { SetObjectProperty(nameof(GLAccount), m_GLAccount, value); }
        }

        public int? TaxGroupTypeId
        {
            get { return Attributes[ActivityDefinitionAttributes.TaxGroupTypeId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityDefinitionAttributes.TaxGroupTypeId, value))
                {
                    m_TaxGroupType.Reset();
                    NotifyPropertyChanged(nameof(TaxGroupType));
                }
            }
        }

        /// <summary>
        /// The taxes that apply to this kind: an item of the tax group types.
        /// </summary>
        public ClassificationItem TaxGroupType
        {
            get { return m_TaxGroupType.Value; }
            set { SetObjectProperty(nameof(TaxGroupType), m_TaxGroupType, value); }
        }

        /// <summary>
        /// The quantity an outlay of this kind starts with, or the least time billed.
        /// </summary>
        public decimal DefaultMinimumTime
        {
            get { return Convert.ToDecimal(Attributes[ActivityDefinitionAttributes.DefaultMinimumTime]); }
            set { SetAttribute(ActivityDefinitionAttributes.DefaultMinimumTime, value); }
        }

        public bool AppearOnFilterList
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.AppearOnFilterList]); }
            set { SetAttribute(ActivityDefinitionAttributes.AppearOnFilterList, value); }
        }

        public int? CodeTypeId
        {
            get { return Attributes[ActivityDefinitionAttributes.CodeType] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityDefinitionAttributes.CodeType, value))
                {
                    m_CodeType.Reset();
                    NotifyPropertyChanged(nameof(CodeType));
                }
            }
        }

        /// <summary>
        /// The type of the code: an item of the activity code types.
        /// </summary>
        public ClassificationItem CodeType
        {
            get { return m_CodeType.Value; }
            set { SetObjectProperty(nameof(CodeType), m_CodeType, value); }
        }

        /// <summary>
        /// The color the activities of this kind are shown in.
        /// </summary>
        public string Color
        {
            get { return Attributes[ActivityDefinitionAttributes.Color] as string; }
            set { SetAttribute(ActivityDefinitionAttributes.Color, value); }
        }

        public bool NotifyByEmail
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.NotifyByEmail]); }
            set { SetAttribute(ActivityDefinitionAttributes.NotifyByEmail, value); }
        }

        /// <summary>
        /// An expense of an employee (expense account), billed again to the client.
        /// </summary>
        public bool IsExpense
        {
            get { return Convert.ToBoolean(Attributes[ActivityDefinitionAttributes.IsExpense]); }
            set { SetAttribute(ActivityDefinitionAttributes.IsExpense, value); }
        }

        public int? ExpenseGLAccountId
        {
            get { return Attributes[ActivityDefinitionAttributes.ExpenseGLAccountId] as int?; }
            set
            {
                if (SetNullableAttribute(ActivityDefinitionAttributes.ExpenseGLAccountId, value))
                {
                    m_ExpenseGLAccount.Reset();
                    NotifyPropertyChanged(nameof(ExpenseGLAccount));
                }
            }
        }

        /// <summary>
        /// The expense account an expense of this kind is booked to.
        /// </summary>
        public GLAccount ExpenseGLAccount
        {
            get { return m_ExpenseGLAccount.Value; }
            set { SetObjectProperty(nameof(ExpenseGLAccount), m_ExpenseGLAccount, value); }
        }
    }
}
