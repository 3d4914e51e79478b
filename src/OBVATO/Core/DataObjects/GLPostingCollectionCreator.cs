using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class GLPostingCollectionCreator : Singleton<GLPostingCollectionCreator>, IBOCollectionCreator<GLPostingCollection>
    {
        /// <summary>
        /// The postings of the parent entry, read at once unless the parent is new; its fake
        /// postings too (an opening in-transit entry has only one, InTransitOpeningItemModel).
        /// </summary>
        public GLPostingCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            GLPostingCollection collection = new GLPostingCollection(parent, parentIdAttribute, assignParentTracker, context) { IncludeFakePostings = true };
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
