using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class GLConciliationPostingCollectionCreator : Singleton<GLConciliationPostingCollectionCreator>, IBOCollectionCreator<GLConciliationPostingCollection>
    {
        /// <summary>
        /// The postings of the parent reconciliation, read at once unless the parent is new.
        /// </summary>
        public GLConciliationPostingCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            GLConciliationPostingCollection collection = new GLConciliationPostingCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
