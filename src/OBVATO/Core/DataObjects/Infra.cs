using OBVATO.Core.DataAccess;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
    /// Manage a Information regarding the infrastructure associated to a database
    /// </summary>
    public class Infra : BusinessObject
    {
        Logger m_logger;
        Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.MultiEntities.DataObjects.Infra");
                return m_logger;
                                        
            }
        }
        /// <summary>
        /// Create a new empty <see cref="Infra" />.
        /// </summary>
        /// <param name="context">Context on which this instance is tied on.</param>
        public Infra(Context context = null) : this(0, context) { }
        
        /// <summary>
        /// Retrieve an existing <see cref="Infra" />.
        /// </summary>
        /// <param name="internalId">Entity internal global unique identifier.</param>
        /// <param name="context">Context on which this instance is tied on.</param>
        public Infra(int internalId, Context context = null) : base(internalId, context) { }

        /// <summary>
        /// Creates and preloads a <see cref="Infra" /> from attributes.
        /// </summary>
        /// <param name="attributes">Predefined <see cref="JCAttributeCollection"/> used to create the instance.</param>
        /// <param name="context">The context in which it is created.</param>
        public Infra(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

        internal override DataAccessBase GetDAInstance()
        {
            // Data access uses the storage of this object's context.
            return new DAInfra(Context.Storage);
        }

        /// <summary>
        /// Execute special initializations when created.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

        }
		/// <summary>
        /// Gets or set the Unique infra name,
        /// </summary>
        public string Name
        {
            get
            {
                return Attributes[InfraAttributes.Name].CastTo<string>();
            }
            set
            {
                SetAttribute(InfraAttributes.Name, value, ()=>Name);
            }
        }
		/// <summary>
        /// Gets or set the Unique infra key
        /// </summary>
        public string Key
        {
            get
            {
                return Attributes[InfraAttributes.Key].CastTo<string>();
            }
            set
            {
                SetAttribute(InfraAttributes.Key, value, ()=>Key);
            }
        }
		/// <summary>
        /// Gets or set Indicates if the infra is a remote infrastructure
        /// </summary>
        public bool IsRemoteInfra
        {
            get
            {
                return Attributes[InfraAttributes.IsRemoteInfra].CastTo<bool>();
            }
            set
            {
                SetAttribute(InfraAttributes.IsRemoteInfra, value, ()=>IsRemoteInfra);
            }
        }
		/// <summary>
        /// Gets or set the The URL to the remote synchronization service - may be null
        /// </summary>
        public string SynchronizeApi
        {
            get
            {
                // May be null when there is no synchronization service.
                return Attributes[InfraAttributes.SynchronizeApi].CastTo<string>();
            }
            set
            {
                SetAttribute(InfraAttributes.SynchronizeApi, value, ()=>SynchronizeApi);
            }
        }
		
        /// <summary>
        /// Creates and initializes the ValidationManager used to perform the
        /// object validation work.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            // The rule on Id refuses to create infra records on a remote infrastructure.
            ValidationManager.Register(nameof(Id), ValidateNew);

        }
        /// <summary>
        /// Only new records (Id 0) are refused, and only when the current context reports a remote
        /// infrastructure. Updates to existing records pass. A null flag counts as not remote.
        /// </summary>
        private void ValidateNew(ValidationResult result)
        {


            if (Context.GetIsRemoteInfra().GetValueOrDefault() && this.Id == 0)
            {
                result.ErrorMessage = MutliEntitiesCoreStrings.ErrCannotCreateInfraOnRemoteInfra;
            }

        }
    }
}
