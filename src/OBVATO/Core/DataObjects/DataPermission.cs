using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The access that a login has to one object (its class and id): read, modify, delete.
    /// </summary>
    public class DataPermission : BusinessObject
    {
        private LazyBusinessObject<UserLogin> m_UserLogin;

        public DataPermission(Context context = null) : base(context)
        {
        }

        public DataPermission(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public DataPermission(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_UserLogin = new LazyBusinessObject<UserLogin>(Singleton<UserLoginCreator>.Instance, this, DataPermissionAttributes.UserLoginId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DADataPermission(Context.Storage);
        }

        public int ObjectClassId
        {
            get { return Convert.ToInt32(Attributes[DataPermissionAttributes.ObjectClassId]); }
            set { SetAttribute(DataPermissionAttributes.ObjectClassId, value); }
        }

        public int ObjectId
        {
            get { return Convert.ToInt32(Attributes[DataPermissionAttributes.ObjectId]); }
            set { SetAttribute(DataPermissionAttributes.ObjectId, value); }
        }

        public int UserLoginId
        {
            get { return Convert.ToInt32(Attributes[DataPermissionAttributes.UserLoginId]); }
            set
            {
                if (SetAttribute(DataPermissionAttributes.UserLoginId, value))
                {
                    m_UserLogin.Reset();
                    NotifyPropertyChanged(nameof(UserLogin));
                }
            }
        }

        public UserLogin UserLogin
        {
            get { return m_UserLogin.Value; }
            set { SetObjectProperty(nameof(UserLogin), m_UserLogin, value); }
        }

        public DataPermissionAccess Access
        {
            get { return (DataPermissionAccess)Convert.ToInt32(Attributes[DataPermissionAttributes.Access]); }
            set { SetAttribute(DataPermissionAttributes.Access, (int)value); }
        }

        /// <summary>
        /// The login is told of the changes of the virtual data room the permission is on.
        /// </summary>
        public bool NotifyUserOnVDRChanges
        {
            get { return Convert.ToBoolean(Attributes[DataPermissionAttributes.NotifyUserOnVDRChanges]); }
            set { SetAttribute(DataPermissionAttributes.NotifyUserOnVDRChanges, value); }
        }

        /// <summary>
        /// The actions of the data permission feature that the permission manager checks (the
        /// action flags of BTFeaturePermission.Actions): granting a permission writes one, revoking
        /// it deletes it.
        /// </summary>
        public enum FeatureId
        {
            GrantDataPermission = BusinessTools.BTFeaturePermission.Actions.Write,
            RevokeDataPermission = BusinessTools.BTFeaturePermission.Actions.Delete,
        }
    }
}
