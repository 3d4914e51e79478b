/*
 * A collection of ActivityCode objects whose items come from the ActivityCodeCreator singleton and
 * whose data access is a DAActivityCode over the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Activity codes of other systems.
    /// </summary>
    public class ActivityCodeCollection : BusinessObjectCollection<ActivityCode>
    {
        public ActivityCodeCollection(Context context = null) : base(context)
        {
        }

        public ActivityCodeCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ActivityCode> InstanceCreator
        {
            get { return Singleton<ActivityCodeCreator>.Instance; }
        }

        /// <summary>
        /// Items are used as built; no related object is attached to them after creation.
        /// </summary>
        protected override void InitializeInstance(ActivityCode instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // A new data access object per call, over the current Context.Storage.
            return new DAActivityCode(Context.Storage);
        }
    }
}
