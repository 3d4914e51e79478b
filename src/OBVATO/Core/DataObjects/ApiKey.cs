using OBVATO.Core.DataAccess;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
    /// Manage a Api key used for partner authentication
    /// </summary>
    public class ApiKey : BusinessObject
    {
        Logger m_logger;
        Logger Log
        {
            get
            {
                if(m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.MultiEntities.DataObjects.ApiKey");
                return m_logger;
                                        
            }
        }
        /// <summary>
        /// The UserLogin is loaded on demand from the UserId attribute and kept until Reset is
        /// called.
        /// </summary>
        LazyBusinessObject<UserLogin> m_UserRef;

        /// <summary>
        /// Create a new empty <see cref="ApiKey" />.
        /// </summary>
        /// <param name="context">Context on which this instance is tied on.</param>
        public ApiKey(Context context = null) : this(0, context) { }
        
        /// <summary>
        /// Retrieve an existing <see cref="ApiKey" />.
        /// </summary>
        /// <param name="internalId">Entity internal global unique identifier.</param>
        /// <param name="context">Context on which this instance is tied on.</param>
        public ApiKey(int internalId, Context context = null) : base(internalId, context) { }

        /// <summary>
        /// Creates and preloads a <see cref="ApiKey" /> from attributes.
        /// </summary>
        /// <param name="attributes">Predefined <see cref="JCAttributeCollection"/> used to create the instance.</param>
        /// <param name="context">The context in which it is created.</param>
        public ApiKey(JCAttributeCollection attributes, Context context = null) : base(attributes, context) { }

        /// <summary>
        /// Data access uses the storage of this object's context.
        /// </summary>
        internal override DataAccessBase GetDAInstance()
        {
            return new DAApiKey(Context.Storage);
        }

        /// <summary>
        /// Execute special initializations when created.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

			// This binds the lazy user reference to the UserId attribute of this key, in the
			// context the key was created with.
			m_UserRef = new LazyBusinessObject<UserLogin>(Singleton<UserLoginCreator>.Instance,
											this, ApiKeyAttributes.UserId, false, Context);  
        }
		/// <summary>
        /// Gets or set the Api Key
        /// </summary>
        public string UserApiKey
        {
            get
            {
                return Attributes[ApiKeyAttributes.UserApiKey].CastTo<string>();
            }
            set
            {
                SetAttribute(ApiKeyAttributes.UserApiKey, value, ()=>UserApiKey);
            }
        }
		/// <summary>
        /// Gets or set the Entity Key
        /// </summary>
        public string EntityKey
        {
            get
            {
                return Attributes[ApiKeyAttributes.EntityKey].CastTo<string>();
            }
            set
            {
                SetAttribute(ApiKeyAttributes.EntityKey, value, ()=>EntityKey);
            }
        }
		
		/// <summary>
        /// Gets or sets the reference <see cref = "UserLogin" />.<br />
        /// </summary>
        public UserLogin UserRef
        {
            get
            {
                return m_UserRef.Value;
            }
            set
            {
                // Assigning a UserLogin goes through SetObjectProperty together with the lazy
                // holder, instead of writing UserId directly.
                SetObjectProperty(() => UserRef, m_UserRef, value);
            }
        }

        /// <summary>
        /// Gets or sets the Internal Reference to Assigned User
        /// </summary>
        public int UserId
        {
            get
            {
                return Attributes[ApiKeyAttributes.UserId].CastTo<int>();
            }
            set
            {
                // This runs only when SetAttribute returns true. The cached user is then dropped,
                // so the next UserRef read loads the login for the new id. Listeners bound to
                // UserRef are told as well, not only those bound to UserId.
                if(SetAttribute(ApiKeyAttributes.UserId, value, () => UserId))
                {
                    m_UserRef.Reset();
                    NotifyPropertyChanged(() => UserRef);
                }
            }
        }

        
    }
}
