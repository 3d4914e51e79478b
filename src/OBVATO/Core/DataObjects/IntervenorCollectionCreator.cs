using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IntervenorCollectionCreator : Singleton<IntervenorCollectionCreator>, IBOCollectionCreator<IntervenorCollection>
    {
        /// <summary>
        /// The intervenors of the parent matter, read at once unless the parent is new.
        /// </summary>
        public IntervenorCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            IntervenorCollection collection = new IntervenorCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
