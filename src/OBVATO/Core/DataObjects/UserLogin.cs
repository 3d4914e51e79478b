using System;
using OBVATO.Core.Filter;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.MetaData;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A login of the program: its user name and code, the actor (and employee) it stands for,
    /// its profiles (RoleLinks), its access type and the restrictions of what it may see.
    /// </summary>
    public class UserLogin : BusinessObject
    {
        private LazyBusinessObject<Actor> m_Actor;
        private LazyBusinessObjectCollection<RoleLinkCollection> m_RoleLinks;
        private LazyBusinessObjectCollection<UserAliasCollection> m_Aliases;
        private LazyBusinessObjectCollection<MetaDataCollection> m_MetaDataCollection;

        public UserLogin(Context context = null) : base(context)
        {
        }

        public UserLogin(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public UserLogin(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Actor = new LazyBusinessObject<Actor>(Singleton<ActorCreator>.Instance, this, UserLoginAttributes.ActorId, false, Context);
            m_RoleLinks = CreateLazyDependency(Singleton<RoleLinkCollectionCreator>.Instance, RoleLinkAttributes.UserLoginId);
            m_Aliases = CreateLazyDependency(Singleton<UserAliasCollectionCreator>.Instance, UserAliasAttributes.UserLoginId);
            m_MetaDataCollection = CreateLazyDependency(Singleton<MetaDataCollectionCreator>.Instance, MetaDataAttributes.ObjectId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAUserLogin(Context.Storage);
        }

        public override string ToString()
        {
            return UserName ?? string.Empty;
        }

        /// <summary>
        /// The name of the database lock that serialises the saves (and registrations) of a user name.
        /// </summary>
        public static string GetDBLockName(string userName)
        {
            return "UserLoginLock_" + (userName ?? string.Empty).ToLowerInvariant();
        }

        private bool m_saveWithoutLock;

        /// <summary>
        /// Two saves of the same user name wait for each other: the lock of the name is held until
        /// the end of the save's transaction (unless SaveWithtoutLock, for a caller that holds it).
        /// </summary>
        public override Status DoSave()
        {
            if (!m_saveWithoutLock && !IsDeleted && !string.IsNullOrEmpty(UserName))
            {
                Status status = Context.Storage.SetLock(GetDBLockName(UserName));
                if (status != Status.Success)
                    return status;
            }
            return base.DoSave();
        }

        /// <summary>
        /// Saves without taking the lock of the user name.
        /// </summary>
        public Status SaveWithtoutLock()
        {
            m_saveWithoutLock = true;
            try
            {
                return Save();
            }
            finally
            {
                m_saveWithoutLock = false;
            }
        }

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register(nameof(UserName), ValidateUserName);
        }

        /// <summary>
        /// The user name is required and may not be another login's (nor an alias of another login).
        /// </summary>
        public void ValidateUserName(ValidationResult result)
        {
            if (string.IsNullOrWhiteSpace(UserName))
            {
                result.ErrorMessage = CoreStrings.ErrUserLoginUserNameEmpty;
                return;
            }
            UserLogin other = BTUserLogin.FindByUserName(UserName, true, Context);
            if (other != null && other.Id != Id)
                result.ErrorMessage = CoreStrings.UserLoginUserNameAlreadyUsed;
        }

        /// <summary>
        /// A login holds at least one profile.
        /// </summary>
        public void ValidateRoles(ValidationResult result)
        {
            if (!RoleLinks.Any(x => !x.IsDeleted))
                result.ErrorMessage = CoreStrings.ProfilesRequired;
        }

        /// <summary>
        /// The login's level of restriction of that kind.
        /// </summary>
        public RestrictionLevel GetRestriction(RestrictionType restrictionType)
        {
            return BTUserLogin.GetRestriction(this, restrictionType);
        }

        #region Properties

        public string UserName
        {
            get { return Attributes[UserLoginAttributes.UserName] as string; }
            set { SetAttribute(UserLoginAttributes.UserName, value); }
        }

        /// <summary>
        /// The short code of the user (Context.CurrentUserCode).
        /// </summary>
        public string UserCode
        {
            get { return Attributes[UserLoginAttributes.UserCode] as string; }
            set { SetAttribute(UserLoginAttributes.UserCode, value); }
        }

        public string Identifiant
        {
            get { return Attributes[UserLoginAttributes.Identifiant] as string; }
            set { SetAttribute(UserLoginAttributes.Identifiant, value); }
        }

        public int ActorId
        {
            get { return Convert.ToInt32(Attributes[UserLoginAttributes.ActorId]); }
            set
            {
                if (SetAttribute(UserLoginAttributes.ActorId, value))
                {
                    m_Actor.Reset();
                    NotifyPropertyChanged(nameof(Actor));
                }
            }
        }

        public Actor Actor
        {
            get { return m_Actor.Value; }
            set { SetObjectProperty(nameof(Actor), m_Actor, value); }
        }

        /// <summary>
        /// The employee record of the login's actor.
        /// </summary>
        public int EmployeId
        {
            get { return Convert.ToInt32(Attributes[UserLoginAttributes.EmployeId]); }
            set { SetAttribute(UserLoginAttributes.EmployeId, value); }
        }

        /// <summary>
        /// The password in clear: kept encrypted (EncryptedPassword).
        /// </summary>
        public string Password
        {
            get { return string.IsNullOrEmpty(EncryptedPassword) ? EncryptedPassword : CorePasswordEncryptor.Instance.DecryptPassword(EncryptedPassword); }
            set
            {
                EncryptedPassword = string.IsNullOrEmpty(value) ? value : CorePasswordEncryptor.Instance.EncryptPassword(value);
                NotifyPropertyChanged(nameof(Password));
            }
        }

        /// <summary>
        /// True when the password given is the login's.
        /// </summary>
        public bool IsCurrentPassword(string password)
        {
            return string.Equals(Password ?? string.Empty, password ?? string.Empty, StringComparison.Ordinal);
        }

        /// <summary>
        /// True when the password may be used: not empty nor blank; with strong, also at least 8
        /// characters with a letter and a digit.
        /// </summary>
        public static bool PasswordIsValid(string password, bool strong = false)
        {
            if (string.IsNullOrWhiteSpace(password))
                return false;
            if (!strong)
                return true;
            return password.Length >= 8 && password.Any(char.IsLetter) && password.Any(char.IsDigit);
        }

        /// <summary>
        /// The login of that user name whose password is the one given; null when there is none.
        /// </summary>
        public static UserLogin Load(string userName, Context context)
        {
            UserLogin login = new UserLogin(context);
            if (login.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.UserName, userName, Criterion.Operators.EqualIgnoreCase)) != Status.Success)
                return null;
            return login;
        }

        /// <summary>
        /// True when another login already has this user name (ignoring case), or, with
        /// checkAliasToo, when it is the alias of a login.
        /// </summary>
        public bool Exists(bool checkAliasToo = true)
        {
            if (string.IsNullOrWhiteSpace(UserName))
                return false;

            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.UserName, UserName, Criterion.Operators.EqualIgnoreCase), Criteria.LogicalOperartors.And);
            if (!IsNew)
                criteria.Add(new Criterion(CoreLoginEntity.UserLogin, StandardAttributes.Id, Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            if (new UserLoginCollection(Context).QueryCount(criteria) > 0)
                return true;
            return checkAliasToo && new UserAlias(Context) { UserName = UserName }.Exists();
        }

        /// <summary>
        /// The retries of the changes of password and user name the user started (kept as meta data
        /// of the login); with create, made when there is none yet (saved with the login).
        /// </summary>
        public InitiatedUserChanges GetInitiatedUserChanges(bool create = false)
        {
            InitiatedUserChanges changes = m_MetaDataCollection.Value.Select(x => x.MetaDataObject).OfType<InitiatedUserChanges>().FirstOrDefault();
            if (changes == null && create)
            {
                changes = new InitiatedUserChanges();
                m_MetaDataCollection.Value.Add(new MetaData(Context) { ObjectClassId = ClassId, ObjectId = Id, MetaDataObject = changes });
            }
            return changes;
        }

        public static UserLogin LoadWithUserNameAndPwd(string userName, string password, Context context)
        {
            UserLogin login = new UserLogin(context);
            if (login.Load(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.UserName, userName, Criterion.Operators.EqualIgnoreCase)) != Status.Success)
                return null;
            return login.IsCurrentPassword(password) ? login : null;
        }

        public string EncryptedPassword
        {
            get { return Attributes[UserLoginAttributes.EncryptedPassword] as string; }
            set { SetAttribute(UserLoginAttributes.EncryptedPassword, value); }
        }

        public DateTime? LastLogin
        {
            get { return Attributes[UserLoginAttributes.LastLogin] as DateTime?; }
            set { SetNullableAttribute(UserLoginAttributes.LastLogin, value); }
        }

        public DateTime? LastPasswordChange
        {
            get { return Attributes[UserLoginAttributes.LastPasswordChange] as DateTime?; }
            set { SetNullableAttribute(UserLoginAttributes.LastPasswordChange, value); }
        }

        public bool PwdIsExpired
        {
            get { return Convert.ToBoolean(Attributes[UserLoginAttributes.PwdIsExpired]); }
            set { SetAttribute(UserLoginAttributes.PwdIsExpired, value); }
        }

        public int PwdAskChangeCount
        {
            get { return Convert.ToInt32(Attributes[UserLoginAttributes.PwdAskChangeCount]); }
            set { SetAttribute(UserLoginAttributes.PwdAskChangeCount, value); }
        }

        public bool IsEnabled
        {
            get { return Convert.ToBoolean(Attributes[UserLoginAttributes.IsEnabled]); }
            set { SetAttribute(UserLoginAttributes.IsEnabled, value); }
        }

        public bool AllowTempPasswordLogin
        {
            get { return Convert.ToBoolean(Attributes[UserLoginAttributes.AllowTempPasswordLogin]); }
            set { SetAttribute(UserLoginAttributes.AllowTempPasswordLogin, value); }
        }

        /// <summary>
        /// The class (IExternalUserValidation) of the other system that must also accept the
        /// login; none when the login is checked here only.
        /// </summary>
        public string ExternalValidation
        {
            get { return Attributes[UserLoginAttributes.ExternalValidation] as string; }
            set { SetAttribute(UserLoginAttributes.ExternalValidation, value); }
        }

        /// <summary>
        /// Whether the other system the login is tied to (ExternalValidation) accepts it, with the
        /// message to show when it refuses. A login tied to no other system is accepted; one tied
        /// to a class that cannot be found or is no IExternalUserValidation is refused.
        /// </summary>
        public Tuple<bool, string> IsUserValidInOtherSystem()
        {
            if (string.IsNullOrWhiteSpace(ExternalValidation))
                return Tuple.Create(true, (string)null);

            Type validationType = Type.GetType(ExternalValidation, false)
                ?? AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType(ExternalValidation, false)).FirstOrDefault(x => x != null);
            if (validationType == null || !typeof(IExternalUserValidation).IsAssignableFrom(validationType))
                return Tuple.Create(false, string.Format(CoreStrings.Culture, "{0}: {1}", UserCode, ExternalValidation));

            IExternalUserValidation validation = (IExternalUserValidation)Activator.CreateInstance(validationType);
            return validation.IsUserValid(this);
        }

        /// <summary>
        /// The code of the login's access type (the kind of licence it uses).
        /// </summary>
        public string AccessTypeCode
        {
            get { return Attributes[UserLoginAttributes.AccessTypeCode] as string; }
            set { SetAttribute(UserLoginAttributes.AccessTypeCode, value); }
        }

        /// <summary>
        /// The anonymous visitor login of the Juris Mandat access (its access type).
        /// </summary>
        public bool IsJMAnonymous
        {
            get { return AccessTypeCode == OBVATO.Core.BusinessTools.PermissionManager.c_LicenceAccessJurisMandat; }
        }

        public RestrictionLevel Restriction
        {
            get { return (RestrictionLevel)Convert.ToInt32(Attributes[UserLoginAttributes.Restriction]); }
            set { SetAttribute(UserLoginAttributes.Restriction, value); }
        }

        public RestrictionLevel RestrictionTimeSheet
        {
            get { return (RestrictionLevel)Convert.ToInt32(Attributes[UserLoginAttributes.RestrictionTimesheet]); }
            set { SetAttribute(UserLoginAttributes.RestrictionTimesheet, value); }
        }

        public RestrictionLevel RestrictionEmployee
        {
            get { return (RestrictionLevel)Convert.ToInt32(Attributes[UserLoginAttributes.RestrictionEmployee]); }
            set { SetAttribute(UserLoginAttributes.RestrictionEmployee, value); }
        }

        public RestrictionLevel RestrictionInfoBureau
        {
            get { return (RestrictionLevel)Convert.ToInt32(Attributes[UserLoginAttributes.RestrictionInfoBureau]); }
            set { SetAttribute(UserLoginAttributes.RestrictionInfoBureau, value); }
        }

        public RestrictionLevel RestrictionChat
        {
            get { return (RestrictionLevel)Convert.ToInt32(Attributes[UserLoginAttributes.RestrictionChat]); }
            set { SetAttribute(UserLoginAttributes.RestrictionChat, value); }
        }

        public RestrictionLevel RestrictionStats
        {
            get { return (RestrictionLevel)Convert.ToInt32(Attributes[UserLoginAttributes.RestrictionStats]); }
            set { SetAttribute(UserLoginAttributes.RestrictionStats, value); }
        }

        public RestrictionLevel RestrictionActivity
        {
            get { return (RestrictionLevel)Convert.ToInt32(Attributes[UserLoginAttributes.RestrictionActivity]); }
            set { SetAttribute(UserLoginAttributes.RestrictionActivity, value); }
        }

        /// <summary>
        /// The offices whose data the login may see, when restricted to offices.
        /// </summary>
        public int[] RestrictionBureauIds
        {
            get { return Attributes[UserLoginAttributes.RestrictionBureauIds] as int[]; }
            set { SetNullableAttribute(UserLoginAttributes.RestrictionBureauIds, value); }
        }

        /// <summary>
        /// The profiles (roles) of the login.
        /// </summary>
        /// <summary>
        /// The other user names the login can sign in with.
        /// </summary>
        public UserAliasCollection Aliases
        {
            get { return m_Aliases.Value; }
        }

        public RoleLinkCollection RoleLinks
        {
            get { return m_RoleLinks.Value; }
        }

        #endregion
    }
}
