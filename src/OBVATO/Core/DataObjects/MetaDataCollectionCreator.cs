using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the metadata collection of an object, loaded unless the object is new.
    /// </summary>
    public class MetaDataCollectionCreator : Singleton<MetaDataCollectionCreator>, IBOCollectionCreator<MetaDataCollection>
    {
        public MetaDataCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            MetaDataCollection collection = new MetaDataCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }

        /// <summary>
        /// The metadata of the object, under its id (MetaDataAttributes.ObjectId), without tracking
        /// by the parent.
        /// </summary>
        public MetaDataCollection Create(BusinessObject parent, Context context)
        {
            return Create(parent, MetaDataAttributes.ObjectId, false, context);
        }
    }
}
