using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FeaturePermissionDefinitionCollection : BusinessObjectCollection<FeaturePermissionDefinition>
    {
        public FeaturePermissionDefinitionCollection(Context context = null) : base(context)
        {
        }

        public FeaturePermissionDefinitionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<FeaturePermissionDefinition> InstanceCreator
        {
            get { return Singleton<FeaturePermissionDefinitionCreator>.Instance; }
        }

        /// <summary>
        /// The definitions keep no link to a parent object.
        /// </summary>
        protected override void InitializeInstance(FeaturePermissionDefinition instance)
        {
            // The definitions are read on their own (PermissionManager caches them by FeatureId).
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAFeaturePermissionDefinition(Context.Storage);
        }
    }
}
