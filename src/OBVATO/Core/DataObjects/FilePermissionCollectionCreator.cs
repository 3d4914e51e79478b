using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class FilePermissionCollectionCreator : Singleton<FilePermissionCollectionCreator>, IBOCollectionCreator<FilePermissionCollection>
    {
        /// <summary>
        /// The rows of the parent, read at once unless the parent is new.
        /// </summary>
        public FilePermissionCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            FilePermissionCollection collection = new FilePermissionCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
