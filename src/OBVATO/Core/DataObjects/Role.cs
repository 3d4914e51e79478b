using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A profile that logins hold (RoleLink): its name (role name list) and, for the profiles
    /// of the program, its system id (RoleSystemId).
    /// </summary>
    public class Role : BusinessObject
    {
        private LocalizableString m_Name;
        private LazyBusinessObjectCollection<FeaturePermissionCollection> m_Permissions;
        private LazyBusinessObjectCollection<RoleLinkCollection> m_Members;

        public Role(Context context = null) : base(context)
        {
        }

        public Role(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public Role(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DARole(Context.Storage);
        }

        /// <summary>
        /// Texts edited through the object are written to their string list before it is saved.
        /// </summary>
        public override Status DoSave()
        {
            Status status = m_Name.SaveIfEdited(Context, ListTypeNames.RoleName);
            return status == Status.Success ? base.DoSave() : status;
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Permissions = CreateLazyDependency(Singleton<FeaturePermissionCollectionCreator>.Instance, FeaturePermissionAttributes.RoleId);
            // Read only: the links belong to the logins, so they are not saved or deleted with the role.
            m_Members = new LazyBusinessObjectCollection<RoleLinkCollection>(Singleton<RoleLinkCollectionCreator>.Instance, this, false, RoleLinkAttributes.RoleId, Context);
        }

        public override string ToString()
        {
            return Name?.Value ?? string.Empty;
        }

        public LocalizableString Name
        {
            get
            {
                if (m_Name == null && Attributes[RoleAttributes.Name] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.RoleName, Convert.ToInt32(Attributes[RoleAttributes.Name]), Context);
                return m_Name;
            }
            set { SetAttribute(RoleAttributes.Name, value, ref m_Name); }
        }

        public int SystemId
        {
            get { return Convert.ToInt32(Attributes[RoleAttributes.SystemId]); }
            set { SetAttribute(RoleAttributes.SystemId, value); }
        }

        /// <summary>
        /// The accesses that the role gives to the features.
        /// </summary>
        public FeaturePermissionCollection Permissions
        {
            get { return m_Permissions.Value; }
        }

        /// <summary>
        /// The links of the logins that hold the role.
        /// </summary>
        public RoleLinkCollection Members
        {
            get { return m_Members.Value; }
        }
    }
}
