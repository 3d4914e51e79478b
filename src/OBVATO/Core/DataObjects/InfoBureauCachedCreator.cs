/*
 * Serves InfoBureau objects through JCCache and hands the actual build to InfoBureauCreator,
 * through a lambda given to AddOrGetExisting. Both overloads compute the same key from the
 * InfoBureau type, the id and the context. An office built from attributes therefore shares its
 * cache entry with one read by id.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The InfoBureau creator through the cache: an object read by id is kept for c_cacheExpiration.
    /// </summary>
    public class InfoBureauCachedCreator : Singleton<InfoBureauCachedCreator>, IBusinessObjectCreator<InfoBureau>
    {
        private const double c_cacheExpiration = 1.0;

        public InfoBureau Create(int id, Context context)
        {
            return JCCache.Instance.AddOrGetExisting<InfoBureau>(ComputeKey(id, context), c_cacheExpiration, () => InfoBureauCreator.Instance.Create(id, context));
        }

        public InfoBureau Create(JCAttributeCollection attributes, Context context)
        {
            // Convert.ToInt32 takes the Id attribute whatever numeric type it is stored as; a null
            // Id converts to 0 and so gives the key for id 0.
            return JCCache.Instance.AddOrGetExisting<InfoBureau>(ComputeKey(System.Convert.ToInt32(attributes[StandardAttributes.Id]), context), c_cacheExpiration, () => InfoBureauCreator.Instance.Create(attributes, context));
        }

        private string ComputeKey(int id, Context context)
        {
            return JCCache.Instance.ComputeKey(typeof(InfoBureau), id, context);
        }
    }
}
