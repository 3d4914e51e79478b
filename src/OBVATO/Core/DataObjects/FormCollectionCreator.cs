using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormCollectionCreator : Singleton<FormCollectionCreator>, IBOCollectionCreator<FormCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public FormCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            FormCollection collection = new FormCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
