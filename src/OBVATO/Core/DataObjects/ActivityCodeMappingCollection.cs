/*
 * A collection of ActivityCodeMapping objects whose items come from the ActivityCodeMappingCreator
 * singleton and whose data access is a DAActivityCodeMapping over the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Mappings of activity codes.
    /// </summary>
    public class ActivityCodeMappingCollection : BusinessObjectCollection<ActivityCodeMapping>
    {
        public ActivityCodeMappingCollection(Context context = null) : base(context)
        {
        }

        public ActivityCodeMappingCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ActivityCodeMapping> InstanceCreator
        {
            get { return Singleton<ActivityCodeMappingCreator>.Instance; }
        }

        /// <summary>
        /// Nothing is attached to a mapping after the creator builds it, so its items are not read
        /// here.
        /// </summary>
        protected override void InitializeInstance(ActivityCodeMapping instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // A new data access object per call, bound to the current Context.Storage.
            return new DAActivityCodeMapping(Context.Storage);
        }
    }
}
