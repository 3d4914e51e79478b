/*
 * Builds IndexedMatterCustomData objects when a collection asks its InstanceCreator for them,
 * either by id with a Load call, or by wrapping attributes already at hand.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class IndexedMatterCustomDataCreator : Singleton<IndexedMatterCustomDataCreator>, IBusinessObjectCreator<IndexedMatterCustomData>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public IndexedMatterCustomData Create(int id, Context context)
        {
            IndexedMatterCustomData item = new IndexedMatterCustomData(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public IndexedMatterCustomData Create(JCAttributeCollection attributes, Context context)
        {
            // No Load call here, unlike the id overload.
            return new IndexedMatterCustomData(attributes, context);
        }
    }
}
