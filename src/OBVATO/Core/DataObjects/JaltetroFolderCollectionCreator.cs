using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class JaltetroFolderCollectionCreator : Singleton<JaltetroFolderCollectionCreator>, IBOCollectionCreator<JaltetroFolderCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new or the parameter is
        /// false: a folder's own Children, which the load of the folder tree fills
        /// (HierarchicalBusinessObjectCollection).
        /// </summary>
        public JaltetroFolderCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            JaltetroFolderCollection collection = new JaltetroFolderCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew && !Equals(parameter, false))
                collection.Load();
            return collection;
        }
    }
}
