/*
 * Builds the IndexedMatterActor rows that the collections read: by id, loading the row, or around
 * attributes already read, without a load.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IndexedMatterActorCreator : Singleton<IndexedMatterActorCreator>, IBusinessObjectCreator<IndexedMatterActor>
    {
        /// <summary>
        /// The row read by id; null when it cannot be read.
        /// </summary>
        public IndexedMatterActor Create(int id, Context context)
        {
            IndexedMatterActor item = new IndexedMatterActor(id, context);
            // Every id is loaded, even 0 or less, so this never hands back a new blank row.
            return item.Load() == Status.Success ? item : null;
        }

        public IndexedMatterActor Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedMatterActor(attributes, context);
        }
    }
}
