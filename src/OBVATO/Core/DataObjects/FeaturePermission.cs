using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The access that a role gives to an action (read, write...) on a feature.
    /// </summary>
    public class FeaturePermission : BusinessObject
    {
        /// <summary>
        /// The action that makes a feature accessible (its read action).
        /// </summary>
        public const int ACCESSIBLE = BTFeaturePermission.Actions.Read;

        public FeaturePermission(Context context = null) : base(context)
        {
        }

        public FeaturePermission(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public FeaturePermission(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAFeaturePermission(Context.Storage);
        }

        /// <summary>
        /// A new permission with the same feature, action and access (for another role).
        /// </summary>
        public FeaturePermission Clone()
        {
            return new FeaturePermission(Context) { FeatureId = FeatureId, ActionId = ActionId, Access = Access };
        }

        public int FeatureId
        {
            get { return Convert.ToInt32(Attributes[FeaturePermissionAttributes.FeatureId]); }
            set { SetAttribute(FeaturePermissionAttributes.FeatureId, value); }
        }

        public int ActionId
        {
            get { return Convert.ToInt32(Attributes[FeaturePermissionAttributes.ActionId]); }
            set { SetAttribute(FeaturePermissionAttributes.ActionId, value); }
        }

        public int RoleId
        {
            get { return Convert.ToInt32(Attributes[FeaturePermissionAttributes.RoleId]); }
            set { SetAttribute(FeaturePermissionAttributes.RoleId, value); }
        }

        public FeaturePermissionAccess Access
        {
            get { return (FeaturePermissionAccess)Convert.ToInt32(Attributes[FeaturePermissionAttributes.Access]); }
            set { SetAttribute(FeaturePermissionAttributes.Access, (int)value); }
        }
    }
}
