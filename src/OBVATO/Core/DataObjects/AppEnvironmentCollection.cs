/*
 * Holds AppEnvironment objects, made by AppEnvironmentCreator.Instance and stored through a
 * DAAppEnvironment on the context's storage. The collection can stand alone or be built under a
 * parent, and it gives its items no values.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The application environments.
    /// </summary>
    public class AppEnvironmentCollection : BusinessObjectCollection<AppEnvironment>
    {
        public AppEnvironmentCollection(Context context = null)
            : base(context)
        {
        }

        /// <summary>
        /// Under a parent, the items are tied to it through parentIdAttribute. Whether the parent's
        /// tracker is assigned is left to the base collection.
        /// </summary>
        public AppEnvironmentCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override void InitializeInstance(AppEnvironment instance)
        {
            // The items stand alone: nothing is taken from a parent.
        }

        protected override IBusinessObjectCreator<AppEnvironment> InstanceCreator
        {
            get { return AppEnvironmentCreator.Instance; }
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAAppEnvironment(Context.Storage);
        }
    }
}
