/*
 * Builds a BCCallCollection for a parent business object and loads its contents only when the
 * parent is not new; a new parent gets an empty, unloaded collection.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.BusinessConnect
{
    public class BCCallCollectionCreator : Singleton<BCCallCollectionCreator>, IBOCollectionCreator<BCCallCollection>
    {
        public BCCallCollection Create(BusinessObject parent, System.Enum parentIdAttribute, bool assignParentTracker, Context context, object parameter = null)
        {
            BCCallCollection result = new BCCallCollection(parent, parentIdAttribute, assignParentTracker, context);

            if(!parent.IsNew)
            {
                result.Load();
            }

            return result;
        }
    }
}
