/*
 * Holds the link between a login and a role, saved through DARoleLink. Each end is read lazily
 * from its id. Setting either id drops the cached object and raises a change for it, so the next
 * read fetches the object that matches the new id.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A profile (Role) held by a login.
    /// </summary>
    public class RoleLink : BusinessObject
    {
        private LazyBusinessObject<Role> m_Role;
        private LazyBusinessObject<UserLogin> m_UserLogin;

        public RoleLink(Context context = null) : base(context)
        {
        }

        public RoleLink(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public RoleLink(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            // Reads the Role through RoleCreator only when it is first asked for, from RoleId.
            m_Role = new LazyBusinessObject<Role>(Singleton<RoleCreator>.Instance, this, RoleLinkAttributes.RoleId, false, Context);
            // Reads the UserLogin through UserLoginCreator on first use, from UserLoginId.
            m_UserLogin = new LazyBusinessObject<UserLogin>(Singleton<UserLoginCreator>.Instance, this, RoleLinkAttributes.UserLoginId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DARoleLink(Context.Storage);
        }

        public int RoleId
        {
            // A null attribute reads as 0.
            get { return Convert.ToInt32(Attributes[RoleLinkAttributes.RoleId]); }
            set
            {
                // Only a real change drops the cached Role and raises a change for Role as well.
                if (SetAttribute(RoleLinkAttributes.RoleId, value))
                {
                    m_Role.Reset();
                    NotifyPropertyChanged(nameof(Role));
                }
            }
        }

        public Role Role
        {
            get { return m_Role.Value; }
            set { SetObjectProperty(nameof(Role), m_Role, value); }
        }

        public int UserLoginId
        {
            get { return Convert.ToInt32(Attributes[RoleLinkAttributes.UserLoginId]); }
            set
            {
                // Only a real change drops the cached UserLogin and raises a change for UserLogin
                // as well.
                if (SetAttribute(RoleLinkAttributes.UserLoginId, value))
                {
                    m_UserLogin.Reset();
                    NotifyPropertyChanged(nameof(UserLogin));
                }
            }
        }

        /// <summary>
        /// The login that has the role.
        /// </summary>
        public UserLogin UserLogin
        {
            get { return m_UserLogin.Value; }
            set { SetObjectProperty(nameof(UserLogin), m_UserLogin, value); }
        }
    }
}
