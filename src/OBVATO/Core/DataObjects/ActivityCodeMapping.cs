using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A mapping between the activity codes of the firm and the codes of another system (LEDES,
    /// CMPA, external outlays...): one item a code.
    /// </summary>
    public class ActivityCodeMapping : BusinessObject
    {
        private LazyBusinessObjectCollection<ActivityCodeMappingItemCollection> m_Items;

        public ActivityCodeMapping(Context context = null) : base(context)
        {
        }

        public ActivityCodeMapping(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ActivityCodeMapping(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Items = CreateLazyDependency(Singleton<ActivityCodeMappingItemCollectionCreator>.Instance, ActivityCodeMappingItemAttributes.ActivityCodeMappingId);
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register(nameof(Name), ValidateName);
        }

        /// <summary>
        /// The mapping has a name.
        /// </summary>
        public void ValidateName(ValidationResult result)
        {
            ValidationManager.ValidateStringNotEmpty(Name, CoreStrings.ErrActivityCodeMappingNameEmpty, result);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAActivityCodeMapping(Context.Storage);
        }

        public override string ToString()
        {
            return Name ?? string.Empty;
        }

        public string Name
        {
            get { return Attributes[ActivityCodeMappingAttributes.Name] as string; }
            set { SetAttribute(ActivityCodeMappingAttributes.Name, value); }
        }

        public int SystemId
        {
            get { return Convert.ToInt32(Attributes[ActivityCodeMappingAttributes.SystemId]); }
            set { SetAttribute(ActivityCodeMappingAttributes.SystemId, value); }
        }

        /// <summary>
        /// The system the codes are mapped to.
        /// </summary>
        public ActivityCodeMappingType RelationType
        {
            get { return (ActivityCodeMappingType)Convert.ToInt32(Attributes[ActivityCodeMappingAttributes.RelationType] ?? 0); }
            set
            {
                if (SetAttribute(ActivityCodeMappingAttributes.RelationType, value))
                    NotifyPropertyChanged(nameof(IsReverseMapping));
            }
        }

        /// <summary>
        /// The mapping reads the codes of the other system into activity codes (external outlays),
        /// instead of writing the firm's codes out.
        /// </summary>
        public bool IsReverseMapping
        {
            get { return RelationType == ActivityCodeMappingType.EXT_OUTLAYS; }
        }

        public ActivityCodeMappingItemCollection Items
        {
            get { return m_Items.Value; }
        }
    }
}
