/*
 * Puts the plain ClassificationItemCreator behind JCCache. Both Create methods key the cache by
 * type, id and context, and build the object through the plain creator inside the factory delegate
 * handed to AddOrGetExisting.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The ClassificationItem creator through the cache: an object read by id is kept for c_cacheExpiration.
    /// </summary>
    public class ClassificationItemCachedCreator : Singleton<ClassificationItemCachedCreator>, IBusinessObjectCreator<ClassificationItem>
    {
        private const double c_cacheExpiration = 1.0;

        public ClassificationItem Create(int id, Context context)
        {
            return JCCache.Instance.AddOrGetExisting<ClassificationItem>(ComputeKey(id, context), c_cacheExpiration, () => ClassificationItemCreator.Instance.Create(id, context));
        }

        public ClassificationItem Create(JCAttributeCollection attributes, Context context)
        {
            // Uses the same key as Create by id, so an item cached either way is found by the
            // other. An attribute set with no Id converts to 0 and shares the key of id 0.
            return JCCache.Instance.AddOrGetExisting<ClassificationItem>(ComputeKey(System.Convert.ToInt32(attributes[StandardAttributes.Id]), context), c_cacheExpiration, () => ClassificationItemCreator.Instance.Create(attributes, context));
        }

        private string ComputeKey(int id, Context context)
        {
            return JCCache.Instance.ComputeKey(typeof(ClassificationItem), id, context);
        }
    }
}
