using System;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class PlanningCollectionCreator : Singleton<PlanningCollectionCreator>, IBOCollectionCreator<PlanningCollection>
    {
        /// <summary>
        /// The plannings of the parent matter, read at once unless the parent is new.
        /// </summary>
        public PlanningCollection Create(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            PlanningCollection collection = new PlanningCollection(parent, parentIdAttribute, assignParentTracker, context);
            if (!parent.IsNew)
                collection.Load();
            return collection;
        }
    }
}
