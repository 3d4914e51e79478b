using OBVATO.Core.DataAccess;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
    /// Represents a entity template
    /// </summary>
    public class EntityTemplate : BusinessObject
    {
        Logger m_logger;
        Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.EntityTemplate");
                return m_logger;
                                        
            }
        }
        LazyBusinessObject<Entity> m_Entity;

        /// <summary>
        /// Create a new empty <see cref="EntityTemplate" />.
        /// </summary>
        /// <param name="context">Context on which this instance is tied on.</param>
        public EntityTemplate(Context context = null) : this(0, context) { }
        
        /// <summary>
        /// Retrieve an existing <see cref="EntityTemplate" />.
        /// </summary>
        /// <param name="internalId">Entity internal global unique identifier.</param>
        /// <param name="context">Context on which this instance is tied on.</param>
        public EntityTemplate(int internalId, Context context = null) : base(internalId, context) { }

        /// <summary>
        /// Creates and preloads a <see cref="EntityTemplate" /> from attributes.
        /// </summary>
        /// <param name="attributes">Predefined <see cref="JCAttributeCollection"/> used to create the instance.</param>
        /// <param name="context">The context in which it is created.</param>
        public EntityTemplate(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

        public override string ToString()
        {
            // Never returns null. A template without a name shows as an empty string.
            return Name != null ? Name : string.Empty;
        }

        internal override DataAccessBase GetDAInstance()
        {
            // Data access uses the storage of this object's context.
            return new DAEntityTemplate(Context.Storage);
        }

        /// <summary>
        /// Execute special initializations when created.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

			// This binds the lazy entity reference to the EntityId attribute of this template.
			m_Entity = new LazyBusinessObject<Entity>(Singleton<EntityCreator>.Instance,
				this, EntityTemplateAttributes.EntityId, false, Context);  

        }
		/// <summary>
        /// Gets or sets the reference <see cref = "Entity" />.<br />
        /// </summary>
        public Entity Entity
        {
            get
            {
                return m_Entity.Value;
            }
            set
            {
                SetObjectProperty(() => Entity, m_Entity, value);
            }
        }

        /// <summary>
        /// Gets or set the template name
        /// </summary>
        public string Name
        {
            get
            {
                // A direct cast. Null passes through as null, but any other non-string value
                // throws InvalidCastException.
                return (string)Attributes[EntityTemplateAttributes.Name];
            }
            set
            {
                SetNullableAttribute(EntityTemplateAttributes.Name, value, ()=>Name);
            }
        }
		/// <summary>
        /// Gets or set the partner entity identifier
        /// </summary>
        public string PartnerEntityId
        {
            get
            {
                return (string)Attributes[EntityTemplateAttributes.PartnerEntityId];
            }
            set
            {
                SetNullableAttribute(EntityTemplateAttributes.PartnerEntityId, value, ()=>PartnerEntityId);
            }
        }
		/// <summary>
        /// Gets or set whether the template is active
        /// </summary>
        public bool IsActive
        {
            get
            {
                // Unboxes directly, so a null or non-bool attribute throws here instead of reading
                // as false.
                return (bool)Attributes[EntityTemplateAttributes.IsActive];
            }
            set
            {
                SetAttribute(EntityTemplateAttributes.IsActive, value, ()=>IsActive);
            }
        }
		/// <summary>
        /// Gets or set the internal reference to the entity
        /// </summary>
        public int EntityId
        {
            get
            {
                return Attributes[EntityTemplateAttributes.EntityId].CastTo<int>();
            }
            set
            {
                // Only when SetAttribute returns true is the cached Entity dropped. The next read
                // then loads the new id, and Entity listeners are notified too.
                if(SetAttribute(EntityTemplateAttributes.EntityId, value, ()=>EntityId))
                {
                    m_Entity.Reset();
                    NotifyPropertyChanged(() => Entity);
                }
            }
        }
		/// <summary>
        /// Gets or set the Expiration
        /// </summary>
        public int? ExpirationInDays
        {
            get
            {
                return Attributes[EntityTemplateAttributes.ExpirationInDays].CastTo<int?>();
            }
            set
            {
                SetNullableAttribute(EntityTemplateAttributes.ExpirationInDays, value, ()=>ExpirationInDays);
            }
        }
		/// <summary>
        /// Gets or set the If Sliding expiration
        /// </summary>
        public bool? IsExpirationSliding
        {
            get
            {
                return Attributes[EntityTemplateAttributes.IsExpirationSliding].CastTo<bool?>();
            }
            set
            {
                SetNullableAttribute(EntityTemplateAttributes.IsExpirationSliding, value, ()=>IsExpirationSliding);
            }
        }
		
		/// <summary>
        /// Gets or set the notification reminders
        /// </summary>
        public int[] NotificationReminders
        {
            get
            {
                return Attributes[EntityTemplateAttributes.NotificationReminders].CastTo<int[]>();
            }
            set
            {
                SetNullableAttribute(EntityTemplateAttributes.NotificationReminders, value, ()=>NotificationReminders);
            }
        }
		
        /// <summary>
        /// Creates and initializes the ValidationManager used to perform the
        /// object validation work.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            // No rules are added beyond the ones the base class registers.
            base.InitializeValidationManager();


        }

        /// <summary>
        /// Normalises the reminders before saving, so "no reminders" is always stored as null and
        /// never as an empty array.
        /// </summary>
        public override Status DoSave()
        {
            // For example, new int[0] is replaced by null, while { 30, 7 } is saved unchanged. The
            // setter records the change before base.DoSave runs.
            if (NotificationReminders != null && NotificationReminders.Length == 0)
            {
                NotificationReminders = null;
            }

            return base.DoSave();
        }

    }
}
