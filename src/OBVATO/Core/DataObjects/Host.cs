using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Security;

namespace OBVATO.Core.DataObjects
{
	/// <summary>
	/// Represents a host running an application database
	/// </summary>
	public class Host : BusinessObject
	{
		private LazyBusinessObject<Infra> m_InfraRef;
		private Logger m_logger;

		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="context">Application context</param>
		public Host(Context context = null) : this(0, context) { }

		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="internalId">Internal id</param>
		/// <param name="context">Application context</param>
		public Host(int internalId, Context context = null) : base(internalId, context)
		{
		}

		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="attributes">Attributes</param>
		/// <param name="context">Application context</param>
		public Host(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
		{
		}

		/// <summary>
		/// Determines if this object is in a valid state
		/// </summary>
		/// <returns>True if valid, false otherwise</returns>
		public override bool IsValid()
		{
			bool blnIsValid = base.IsValid();
			if (blnIsValid == false)
				return blnIsValid;

			// The duplicate check passes this host's own Id, so saving an existing host again does
			// not count it as a duplicate of itself. It runs only after the base checks have
			// passed.
			blnIsValid = !BTHost.AlreadyExists(Address, Port, Context, Id);
			if (blnIsValid == false)
			{
				ValidationManager.SetErrorMessage("Host", MutliEntitiesCoreStrings.ErrHostAlreadyExists);
				return blnIsValid;
			}

			return blnIsValid;
		}

		/// <summary>
		/// Host in a string
		/// </summary>
		/// <returns>Host in string format</returns>
		public override string ToString()
		{
			// A missing address gives an empty string, so ToString never returns null.
			return Address != null ? Address : string.Empty;
		}

		/// <summary>
		/// Initializes the business object
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			// The lazy reference resolves the infra from the InfraId attribute on first access,
			// not at construction.
			m_InfraRef = new LazyBusinessObject<Infra>(Singleton<InfraCreator>.Instance, this,
				HostAttributes.InfraId, false, Context);
		}

		/// <summary>
		/// Initializes the data validation management
		/// </summary>
		protected override void InitializeValidationManager()
		{
			base.InitializeValidationManager();

			ValidationManager.Register("Address", new ValidationRuleMethod(ValidateAddress));
			ValidationManager.Register("Port", new ValidationRuleMethod(ValidatePort));
			ValidationManager.Register("DbUserName", new ValidationRuleMethod(ValidateDbUserName));
			ValidationManager.Register("DbUserPassword", new ValidationRuleMethod(ValidateDbUserPassword));
			// This rule is keyed on Id because it concerns whether the record is new, not any
			// single field.
			ValidationManager.Register(nameof(Id), new ValidationRuleMethod(ValidateNew));
		}

		/// <summary>
		/// Address
		/// </summary>
		public string Address
		{
			get { return (string)Attributes[HostAttributes.Address]; }
			set { SetAttribute(HostAttributes.Address, value, nameof(Address)); }
		}

		/// <summary>
		/// Port
		/// </summary>
		public int Port
		{
			get { return Convert.ToInt32(Attributes[HostAttributes.Port]); }
			set { SetAttribute(HostAttributes.Port, value, nameof(Port)); }
		}

		/// <summary>
		/// Database's user name
		/// </summary>
		public string DbUserName
		{
			get { return (string)Attributes[HostAttributes.DbUserName]; }
			set { SetAttribute(HostAttributes.DbUserName, value, nameof(DbUserName)); }
		}

		/// <summary>
		/// Unencrypted password
		/// </summary>
		public SecureString DbUserPassword
		{
			get
			{
				if (Attributes[HostAttributes.DbPassword] == null)
					return null;
				// The password is stored encrypted and decrypted on every read. Nothing stored
				// gives null rather than an empty SecureString.
				return Singleton<PasswordEncryptor>.Instance.DecryptPassword((string)Attributes[HostAttributes.DbPassword]).ToSecureString();
			}
			set
			{
				// Only the encrypted form reaches the attributes. Assigning null clears the stored
				// password.
				SetAttribute(HostAttributes.DbPassword, (value != null) ? Singleton<PasswordEncryptor>.Instance.EncryptPassword(value.ToPlainTextString()) : null,
					nameof(DbUserPassword));
			}
		}

		/// <summary>
		/// Encrypted user password
		/// </summary>
		public string EncryptedDbUserPassword
		{
			get { return (string)Attributes[HostAttributes.DbPassword]; }
		}

		/// <summary>
		/// Username utilized to connect to the host
		/// </summary>
		public string AsUser
		{
			get { return Attributes[HostAttributes.AsUser].CastTo<string>(); }
			set { SetAttribute(HostAttributes.AsUser, value, nameof(AsUser)); }
		}

		/// <summary>
		/// Can add an entity to this host
		/// </summary>
		public bool CanAddEntity
		{
			get { return Attributes[HostAttributes.CanAddEntity].CastTo<bool>(); }
			set { SetAttribute(HostAttributes.CanAddEntity, value, nameof(CanAddEntity)); }
		}

		/// <summary>
		/// Indicates the number of entities (judicial districts) this host was designated to handle.  Provides inherent load balancing.
		/// </summary>
		public int NumEntities
		{
			get { return Attributes[HostAttributes.NumEntities].CastTo<int>(); }
			set { SetAttribute(HostAttributes.NumEntities, value, nameof(NumEntities)); }
		}

		/// <summary>
		/// Reference to the infra to which this host belongs
		/// </summary>
		public Infra InfraRef
		{
			get { return m_InfraRef.Value; }
			set
			{
				SetObjectProperty(nameof(InfraRef), m_InfraRef, value);
			}
		}

		/// <summary>
		/// Return the id of the infra to which this host belongs
		/// </summary>
		public int InfraId
		{
			get { return Attributes[HostAttributes.InfraId].CastTo<int>(); }
			set
			{
				// The cached infra is dropped only when SetAttribute reports a change. Otherwise
				// InfraRef would keep returning the old infra.
				if (SetAttribute(HostAttributes.InfraId, value, nameof(InfraId)))
				{
					//Invalidate our lazy object
					m_InfraRef.Reset();

					//Notify our client
					NotifyPropertyChanged(nameof(InfraRef));
				}
			}
		}

		private Logger Log
		{
			get
			{
				// The logger is created on first use and reused afterwards.
				if (m_logger == null)
					m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Host");
				return m_logger;
			}
		}

		internal override DataAccessBase GetDAInstance()
		{
			return new DAHost(Context.Storage);
		}

		private void ValidateAddress(ValidationResult result)
		{
			if (string.IsNullOrEmpty(Address))
			{
				result.ErrorMessage = MutliEntitiesCoreStrings.ErrHostAddressNotSpecified;
			}
		}

		private void ValidatePort(ValidationResult result)
		{
			// This is the TCP port range. An unset port reads as 0, since Convert.ToInt32 turns
			// null into 0, so it fails here.
			if (Port < 1 || Port > 65535)
			{
				result.ErrorMessage = MutliEntitiesCoreStrings.ErrHostInvalidPort;
			}
		}

		private void ValidateDbUserName(ValidationResult result)
		{
			if (string.IsNullOrEmpty(DbUserName))
			{
				result.ErrorMessage = MutliEntitiesCoreStrings.ErrEntityDbUserNotDefined;
			}
		}

		private void ValidateDbUserPassword(ValidationResult result)
		{
			// This goes through the decrypting getter, so it only tests whether an encrypted value
			// is stored.
			if (DbUserPassword == null)
			{
				result.ErrorMessage = MutliEntitiesCoreStrings.ErrEntityDbPasswordNotDefined;
			}
		}

		private void ValidateNew(ValidationResult result)
		{
			// Id 0 marks a host that has not been saved yet, as the parameterless constructor
			// passes 0. Existing hosts on a remote infra still validate.
			if (Context.GetIsRemoteInfra() == true && this.Id == 0)
			{
				result.ErrorMessage = MutliEntitiesCoreStrings.ErrCannotCreateHostOnRemoteInfra;
			}
		}
	}

}
