using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ExternalMandateCollectionCreator : Singleton<ExternalMandateCollectionCreator>, IBOCollectionCreator<ExternalMandateCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public ExternalMandateCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ExternalMandateCollection collection = new ExternalMandateCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
