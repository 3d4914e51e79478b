/*
 * Holds PublishedFile items, standing alone or under a parent. The base collection makes them
 * through the shared PublishedFileCreator and reads them through DAPublishedFile on the context's
 * storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class PublishedFileCollection : BusinessObjectCollection<PublishedFile>
    {
        public PublishedFileCollection(Context context = null) : base(context)
        {
        }

        public PublishedFileCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<PublishedFile> InstanceCreator
        {
            get { return Singleton<PublishedFileCreator>.Instance; }
        }

        /// <summary>
        /// Items read by the collection get no further setup.
        /// </summary>
        protected override void InitializeInstance(PublishedFile instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call returns a new data access object.
            return new DAPublishedFile(Context.Storage);
        }
    }
}
