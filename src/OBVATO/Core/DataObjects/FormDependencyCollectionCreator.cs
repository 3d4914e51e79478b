using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormDependencyCollectionCreator : Singleton<FormDependencyCollectionCreator>, IBOCollectionCreator<FormDependencyCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public FormDependencyCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            FormDependencyCollection collection = new FormDependencyCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
