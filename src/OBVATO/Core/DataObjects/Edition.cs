using OBVATO.Core.DataAccess;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
    /// Manage a database edition
    /// </summary>
    public class Edition : BusinessObject
    {
        Logger m_logger;
        Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.MultiEntities.DataObjects.Edition");
                return m_logger;
                                        
            }
        }
        /// <summary>
        /// Create a new empty <see cref="Edition" />.
        /// </summary>
        /// <param name="context">Context on which this instance is tied on.</param>
        public Edition(Context context = null) : this(0, context) { }
        
        /// <summary>
        /// Retrieve an existing <see cref="Edition" />.
        /// </summary>
        /// <param name="internalId">Entity internal global unique identifier.</param>
        /// <param name="context">Context on which this instance is tied on.</param>
        public Edition(int internalId, Context context = null) : base(internalId, context) { }

        /// <summary>
        /// Creates and preloads a <see cref="Edition" /> from attributes.
        /// </summary>
        /// <param name="attributes">Predefined <see cref="JCAttributeCollection"/> used to create the instance.</param>
        /// <param name="context">The context in which it is created.</param>
        public Edition(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

        internal override DataAccessBase GetDAInstance()
        {
            // Data access uses the storage of this object's context.
            return new DAEdition(Context.Storage);
        }

        /// <summary>
        /// Execute special initializations when created.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

        }
		/// <summary>
        /// Gets or set the Unique edition name, not localized (User Culture wil be used for grid display and other places)
        /// </summary>
        public string Name
        {
            get
            {
                return Attributes[EditionAttributes.Name].CastTo<string>();
            }
            set
            {
                SetAttribute(EditionAttributes.Name, value, ()=>Name);
            }
        }
		/// <summary>
        /// Gets or set whether the edition is active
        /// </summary>
        public bool IsActive
        {
            get
            {
                return Attributes[EditionAttributes.IsActive].CastTo<bool>();
            }
            set
            {
                SetAttribute(EditionAttributes.IsActive, value, ()=>IsActive);
            }
        }
		
		/// <summary>
        /// Gets or set the external licence identifier
        /// </summary>
        public int? LicenceExternalId
        {
            get
            {
                // Nullable, so an edition can exist without an external licence.
                return Attributes[EditionAttributes.LicenceExternalId].CastTo<int?>();
            }
            set
            {
                SetAttribute(EditionAttributes.LicenceExternalId, value, ()=>LicenceExternalId);
            }
        }
		
        /// <summary>
        /// Creates and initializes the ValidationManager used to perform the
        /// object validation work.
        /// </summary>
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();

            // Name gets a blank check and a uniqueness check. The rule on Id refuses to create
            // editions on a remote infrastructure.
            ValidationManager.Register(nameof(Name), ValidateName);
            ValidationManager.Register(nameof(Id), ValidateNew);
        }

        /// <summary>
        /// A blank or whitespace-only name stops at the "not defined" message. The uniqueness
        /// lookup runs only for a non-blank name.
        /// </summary>
        private void ValidateName(ValidationResult result)
        {

            if (string.IsNullOrWhiteSpace(Name))
	        { 
		        result.ErrorMessage = MutliEntitiesCoreStrings.ErrEditionNameNotDefined;
	        }
	        else
	        {
                // Asks BTEdition with this edition's Id and context, so each validation of a
                // non-blank name costs one lookup.
                if (BTEdition.NameExists(Name,Id,Context))
                {
                     result.ErrorMessage = MutliEntitiesCoreStrings.ErrEditionNameMustBeUnique;
                }
	        }
            

        }
        /// <summary>
        /// Only new editions (Id 0) are refused, and only when the context reports a remote
        /// infrastructure. Existing editions can still be changed there. A null flag counts as not
        /// remote.
        /// </summary>
        private void ValidateNew(ValidationResult result)
        {


            if (Context.GetIsRemoteInfra().GetValueOrDefault() && this.Id == 0)
            {
                result.ErrorMessage = MutliEntitiesCoreStrings.ErrCannotCreateEditionOnRemoteInfra;
            }

        }
    }
}
