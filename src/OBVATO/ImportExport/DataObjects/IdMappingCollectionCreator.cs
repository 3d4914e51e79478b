/*
 * Singleton factory that creates an IdMappingCollection bound to a parent and loads it from
 * storage unless the parent is new. The param argument is not used.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.ImportExport.DataObjects
{
	public class IdMappingCollectionCreator : Singleton<IdMappingCollectionCreator>, IBOCollectionCreator<IdMappingCollection>
    {
        public IdMappingCollection Create(OBVATO.Core.DataObjects.BusinessObject parent, System.Enum parentIdAttribute, bool assignParentTracker, Context context, object param)
        {
            IdMappingCollection instance = new IdMappingCollection(parent, parentIdAttribute, assignParentTracker, context);

            // A collection made this way has no external name, so its load query is not filtered
            // by one.
            if (!parent.IsNew)
            {
                instance.Load();
            }

            return instance;
        }
	}
}
