using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormItemLinkCollectionCreator : Singleton<FormItemLinkCollectionCreator>, IBOCollectionCreator<FormItemLinkCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new or the parameter is
        /// false: a link's own Children, which the load of the form's links fills
        /// (HierarchicalBusinessObjectCollection).
        /// </summary>
        public FormItemLinkCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            FormItemLinkCollection collection = new FormItemLinkCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew && !Equals(parameter, false))
                collection.Load();
            return collection;
        }
    }
}
