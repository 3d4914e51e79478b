using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IntervenorRelationCollectionCreator : Singleton<IntervenorRelationCollectionCreator>, IBOCollectionCreator<IntervenorRelationCollection>
    {
        /// <summary>
        /// The relations of the parent intervenor, read at once unless the parent is new.
        /// </summary>
        public IntervenorRelationCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            IntervenorRelationCollection collection = new IntervenorRelationCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
