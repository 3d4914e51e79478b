using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class NoteCollectionCreator : Singleton<NoteCollectionCreator>, IBOCollectionCreator<NoteCollection>
    {
        /// <summary>
        /// The notes of the parent, read at once unless the parent is new.
        /// </summary>
        public NoteCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            NoteCollection collection = new NoteCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
