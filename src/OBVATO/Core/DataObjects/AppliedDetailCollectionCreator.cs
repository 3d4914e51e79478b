using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AppliedDetailCollectionCreator : Singleton<AppliedDetailCollectionCreator>, IBOCollectionCreator<AppliedDetailCollection>
    {
        /// <summary>
        /// The amounts the parent transaction applies to others, read at once unless the parent is new.
        /// </summary>
        public AppliedDetailCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            AppliedDetailCollection collection = new AppliedDetailCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
