/*
 * A collection of ActivityChrono objects that creates its items through the ActivityChronoCreator
 * singleton and gets its data access from a DAActivityChrono over the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The running stopwatches of the time entries and activities.
    /// </summary>
    public class ActivityChronoCollection : BusinessObjectCollection<ActivityChrono>
    {
        public ActivityChronoCollection(Context context = null) : base(context)
        {
        }

        public ActivityChronoCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<ActivityChrono> InstanceCreator
        {
            get { return Singleton<ActivityChronoCreator>.Instance; }
        }

        /// <summary>
        /// Items are kept as the creator built them; nothing is attached after creation.
        /// </summary>
        protected override void InitializeInstance(ActivityChrono instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // A new data access object per call, bound to the current Context.Storage.
            return new DAActivityChrono(Context.Storage);
        }
    }
}
