using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AppliedDetailPayorCollectionCreator : Singleton<AppliedDetailPayorCollectionCreator>, IBOCollectionCreator<AppliedDetailPayorCollection>
    {
        /// <summary>
        /// The payors' parts of the parent applied detail, read at once unless the parent is new.
        /// </summary>
        public AppliedDetailPayorCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            AppliedDetailPayorCollection collection = new AppliedDetailPayorCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
