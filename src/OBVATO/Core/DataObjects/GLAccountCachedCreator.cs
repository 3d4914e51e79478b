/*
 * Returns GLAccount objects through JCCache: the key is built from the type, the id and the
 * context, and GLAccountCreator is reached only through the factory passed to AddOrGetExisting.
 * Reads of the same account in the same context can then share one object while the entry lasts.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The GLAccount creator through the cache: an object read by id is kept for c_cacheExpiration.
    /// </summary>
    public class GLAccountCachedCreator : Singleton<GLAccountCachedCreator>, IBusinessObjectCreator<GLAccount>
    {
        /// <summary>
        /// Expiration handed to JCCache on every add, in the unit AddOrGetExisting uses.
        /// </summary>
        private const double c_cacheExpiration = 1.0;

        public GLAccount Create(int id, Context context)
        {
            return JCCache.Instance.AddOrGetExisting<GLAccount>(ComputeKey(id, context), c_cacheExpiration, () => GLAccountCreator.Instance.Create(id, context));
        }

        public GLAccount Create(JCAttributeCollection attributes, Context context)
        {
            // The key comes from the Id attribute converted to int; an absent Id converts to 0.
            return JCCache.Instance.AddOrGetExisting<GLAccount>(ComputeKey(System.Convert.ToInt32(attributes[StandardAttributes.Id]), context), c_cacheExpiration, () => GLAccountCreator.Instance.Create(attributes, context));
        }

        private string ComputeKey(int id, Context context)
        {
            return JCCache.Instance.ComputeKey(typeof(GLAccount), id, context);
        }
    }
}
