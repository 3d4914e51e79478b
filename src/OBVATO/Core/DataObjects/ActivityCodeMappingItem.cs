/*
 * One line of an activity code mapping: it ties a firm activity definition to a code of another
 * system and belongs to a mapping by its id. Each of the three links is an id attribute with a
 * lazily resolved object; setting an id clears the resolved object only when the value changed and
 * announces the change. Definitions are resolved through the cached creator, while the mapping and
 * the target code are built through their plain creators. Loaded objects can be handed in directly
 * for the definition and the target code.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// An activity code of the firm (ActivityDefinition) and the code of the other system it maps
    /// to (TargetCode).
    /// </summary>
    public class ActivityCodeMappingItem : BusinessObject
    {
        /// <summary>
        /// The mapping link is required (int id), while the definition and target code links are
        /// nullable.
        /// </summary>
        private LazyBusinessObject<ActivityCodeMapping> m_ActivityCodeMapping;
        private LazyBusinessObject<ActivityDefinition> m_ActivityDefinition;
        private LazyBusinessObject<ActivityCode> m_TargetCode;

        public ActivityCodeMappingItem(Context context = null) : base(context)
        {
        }

        public ActivityCodeMappingItem(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ActivityCodeMappingItem(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_ActivityCodeMapping = new LazyBusinessObject<ActivityCodeMapping>(Singleton<ActivityCodeMappingCreator>.Instance, this, ActivityCodeMappingItemAttributes.ActivityCodeMappingId, false, Context);
            // Definitions resolve through ActivityDefinitionCachedCreator, so items sharing a
            // definition id and context get the cached definition rather than each reading it
            // again.
            m_ActivityDefinition = new LazyBusinessObject<ActivityDefinition>(Singleton<ActivityDefinitionCachedCreator>.Instance, this, ActivityCodeMappingItemAttributes.ActivityDefId, false, Context);
            // The target code's id is kept under the TargetCode attribute, the same attribute
            // TargetCodeId reads and writes.
            m_TargetCode = new LazyBusinessObject<ActivityCode>(Singleton<ActivityCodeCreator>.Instance, this, ActivityCodeMappingItemAttributes.TargetCode, false, Context);
        }

        /// <summary>
        /// Places an already loaded target code in its holder without changing TargetCodeId.
        /// </summary>
        internal void SetLoadedTargetCode(ActivityCode value)
        {
            m_TargetCode.Value = value;
        }

        /// <summary>
        /// Places an already loaded definition in its holder without changing ActivityDefinitionId
        /// or going through the cache.
        /// </summary>
        internal void SetLoadedActivityDefinition(ActivityDefinition value)
        {
            m_ActivityDefinition.Value = value;
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAActivityCodeMappingItem(Context.Storage);
        }

        public int ActivityCodeMappingId
        {
            // Convert.ToInt32 turns a null attribute into 0, so an item with no mapping reads as
            // mapping id 0.
            get { return Convert.ToInt32(Attributes[ActivityCodeMappingItemAttributes.ActivityCodeMappingId]); }
            set
            {
                // Only a real change of the id resets the cached mapping and notifies
                // ActivityCodeMapping.
                if (SetAttribute(ActivityCodeMappingItemAttributes.ActivityCodeMappingId, value))
                {
                    m_ActivityCodeMapping.Reset();
                    NotifyPropertyChanged(nameof(ActivityCodeMapping));
                }
            }
        }

        public ActivityCodeMapping ActivityCodeMapping
        {
            get { return m_ActivityCodeMapping.Value; }
            set { SetObjectProperty(nameof(ActivityCodeMapping), m_ActivityCodeMapping, value); }
        }

        public int? ActivityDefinitionId
        {
            // The id is read from the ActivityDefId attribute; the as cast gives null when no
            // definition is set.
            get { return Attributes[ActivityCodeMappingItemAttributes.ActivityDefId] as int?; }
            set
            {
                // A changed definition id clears the resolved definition so the next read resolves
                // the new id.
                if (SetNullableAttribute(ActivityCodeMappingItemAttributes.ActivityDefId, value))
                {
                    m_ActivityDefinition.Reset();
                    NotifyPropertyChanged(nameof(ActivityDefinition));
                }
            }
        }

        public ActivityDefinition ActivityDefinition
        {
            get { return m_ActivityDefinition.Value; }
            set { SetObjectProperty(nameof(ActivityDefinition), m_ActivityDefinition, value); }
        }

        public int? TargetCodeId
        {
            // Null when no target code is set, since the as cast fails on a missing value.
            get { return Attributes[ActivityCodeMappingItemAttributes.TargetCode] as int?; }
            set
            {
                // A changed target id drops the resolved code and announces TargetCode.
                if (SetNullableAttribute(ActivityCodeMappingItemAttributes.TargetCode, value))
                {
                    m_TargetCode.Reset();
                    NotifyPropertyChanged(nameof(TargetCode));
                }
            }
        }

        /// <summary>
        /// The code of the other system.
        /// </summary>
        public ActivityCode TargetCode
        {
            get { return m_TargetCode.Value; }
            set { SetObjectProperty(nameof(TargetCode), m_TargetCode, value); }
        }

        /// <summary>
        /// An activity made from the code takes the description of the other system's code.
        /// </summary>
        public bool UseDefinitionDescription
        {
            // Convert.ToBoolean reads a null attribute as false.
            get { return Convert.ToBoolean(Attributes[ActivityCodeMappingItemAttributes.UseDefinitionDescription]); }
            set { SetAttribute(ActivityCodeMappingItemAttributes.UseDefinitionDescription, value); }
        }
    }
}
