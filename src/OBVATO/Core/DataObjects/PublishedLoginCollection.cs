/*
 * Holds PublishedLogin items, standing alone or under a parent. The base collection makes them
 * through the shared PublishedLoginCreator and reads them through DAPublishedLogin on the
 * context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class PublishedLoginCollection : BusinessObjectCollection<PublishedLogin>
    {
        public PublishedLoginCollection(Context context = null) : base(context)
        {
        }

        public PublishedLoginCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<PublishedLogin> InstanceCreator
        {
            get { return Singleton<PublishedLoginCreator>.Instance; }
        }

        /// <summary>
        /// Items read by the collection get no further setup.
        /// </summary>
        protected override void InitializeInstance(PublishedLogin instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call returns a new data access object.
            return new DAPublishedLogin(Context.Storage);
        }
    }
}
