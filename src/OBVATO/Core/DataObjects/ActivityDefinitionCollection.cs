/*
 * A collection of ActivityDefinition objects built through the plain ActivityDefinitionCreator,
 * not the cached one, with a DAActivityDefinition over the context's storage as its data access.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Activity definitions (activity codes).
    /// </summary>
    public class ActivityDefinitionCollection : BusinessObjectCollection<ActivityDefinition>
    {
        public ActivityDefinitionCollection(Context context = null) : base(context)
        {
        }

        public ActivityDefinitionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ActivityDefinition> InstanceCreator
        {
            // Items come from the plain creator, so reading the collection does not fill or use
            // the definition cache.
            get { return Singleton<ActivityDefinitionCreator>.Instance; }
        }

        /// <summary>
        /// No related object is attached to a definition after creation.
        /// </summary>
        protected override void InitializeInstance(ActivityDefinition instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // A new data access object per call, over the current Context.Storage.
            return new DAActivityDefinition(Context.Storage);
        }
    }
}
