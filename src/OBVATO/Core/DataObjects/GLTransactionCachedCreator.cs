/*
 * Returns GLTransaction objects through JCCache, keyed on type, id and context;
 * GLTransactionCreator is reached only through the factory given to AddOrGetExisting. Repeated
 * reads of one entry in one context can thus share a single object until the cache entry expires.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The GLTransaction creator through the cache: an object read by id is kept for c_cacheExpiration.
    /// </summary>
    public class GLTransactionCachedCreator : Singleton<GLTransactionCachedCreator>, IBusinessObjectCreator<GLTransaction>
    {
        /// <summary>
        /// Expiration passed to JCCache on each add, in the unit AddOrGetExisting uses.
        /// </summary>
        private const double c_cacheExpiration = 1.0;

        public GLTransaction Create(int id, Context context)
        {
            return JCCache.Instance.AddOrGetExisting<GLTransaction>(ComputeKey(id, context), c_cacheExpiration, () => GLTransactionCreator.Instance.Create(id, context));
        }

        public GLTransaction Create(JCAttributeCollection attributes, Context context)
        {
            // The key uses the Id attribute converted to int, which gives 0 when the attribute is
            // absent.
            return JCCache.Instance.AddOrGetExisting<GLTransaction>(ComputeKey(System.Convert.ToInt32(attributes[StandardAttributes.Id]), context), c_cacheExpiration, () => GLTransactionCreator.Instance.Create(attributes, context));
        }

        private string ComputeKey(int id, Context context)
        {
            return JCCache.Instance.ComputeKey(typeof(GLTransaction), id, context);
        }
    }
}
