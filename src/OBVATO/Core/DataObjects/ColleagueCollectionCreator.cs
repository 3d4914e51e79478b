using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ColleagueCollectionCreator : Singleton<ColleagueCollectionCreator>, IBOCollectionCreator<ColleagueCollection>
    {
        /// <summary>
        /// The items of the parent, read at once unless the parent is new.
        /// </summary>
        public ColleagueCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            ColleagueCollection collection = new ColleagueCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
