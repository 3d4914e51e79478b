/*
 * Both Create forms ask JCCache for an entry keyed by the type, the id and the context, passing a
 * call to ActivityDefinitionCreator as the way to build the value when it is missing. The same id
 * in another context gets a different key and so a separate entry.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The ActivityDefinition creator through the cache: a definition read by id is kept for
    /// c_cacheExpiration.
    /// </summary>
    public class ActivityDefinitionCachedCreator : Singleton<ActivityDefinitionCachedCreator>, IBusinessObjectCreator<ActivityDefinition>
    {
        private const double c_cacheExpiration = 1.0;

        public ActivityDefinition Create(int id, Context context)
        {
            // The factory lambda only runs when the cache has to build the value; it reads the
            // definition by id and may return null.
            return JCCache.Instance.AddOrGetExisting<ActivityDefinition>(ComputeKey(id, context), c_cacheExpiration, () => ActivityDefinitionCreator.Instance.Create(id, context));
        }

        public ActivityDefinition Create(JCAttributeCollection attributes, Context context)
        {
            // The key uses the Id attribute, so attributes for an id already cached yield the
            // cached definition rather than one built from these attributes; a null Id converts to
            // 0.
            return JCCache.Instance.AddOrGetExisting<ActivityDefinition>(ComputeKey(System.Convert.ToInt32(attributes[StandardAttributes.Id]), context), c_cacheExpiration, () => ActivityDefinitionCreator.Instance.Create(attributes, context));
        }

        private string ComputeKey(int id, Context context)
        {
            // Key building is left to JCCache so every cached creator forms keys the same way.
            return JCCache.Instance.ComputeKey(typeof(ActivityDefinition), id, context);
        }
    }
}
