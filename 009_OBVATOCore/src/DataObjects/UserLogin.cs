using System;
using OBVATO.Core.Filter;
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Licensing.MetaData;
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
        /// The login is checked by another system (single sign-on).
        /// </summary>
        public bool ExternalValidation
        {
            get { return Convert.ToBoolean(Attributes[UserLoginAttributes.ExternalValidation]); }
            set { SetAttribute(UserLoginAttributes.ExternalValidation, value); }
        }

        /// <summary>
        /// The code of the login's access type (the kind of licence it uses).
        /// </summary>
        public string AccessTypeCode
        {
            get { return Attributes[UserLoginAttributes.AccessTypeCode] as string; }
            set { SetAttribute(UserLoginAttributes.AccessTypeCode, value); }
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
        public RoleLinkCollection RoleLinks
        {
            get { return m_RoleLinks.Value; }
        }

        #endregion
    }
}
