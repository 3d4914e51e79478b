using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class GLPostingCollectionCreator : Singleton<GLPostingCollectionCreator>, IBOCollectionCreator<GLPostingCollection>
    {
        /// <summary>
        /// The postings of the parent entry, read at once unless the parent is new.
        /// </summary>
        public GLPostingCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            GLPostingCollection collection = new GLPostingCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
