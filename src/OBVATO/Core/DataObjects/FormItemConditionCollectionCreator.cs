using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FormItemConditionCollectionCreator : Singleton<FormItemConditionCollectionCreator>, IBOCollectionCreator<FormItemConditionCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public FormItemConditionCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            FormItemConditionCollection collection = new FormItemConditionCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
