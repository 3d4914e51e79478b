/*
 * Returns Actor objects from a shared cache and builds one with ActorCreator only when no entry
 * exists under the computed key. Both Create overloads build the key from the Actor type, the id
 * and the context, so lookups by id and by attributes share entries.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    public class ActorCachedCreator : Singleton<ActorCachedCreator>, IBusinessObjectCreator<Actor>
    {
        private const double c_cacheExpiration = 1.0;

        public Actor Create(int id, Context context)
        {
            string key = ComputeKey(id, context);
            return JCCache.Instance.AddOrGetExisting<Actor>(key, c_cacheExpiration, () => ActorCreator.Instance.Create(id, context));
        }

        public Actor Create(JCAttributeCollection attributes, Context context)
        {
            // The key is built from the Id attribute cast to int, so it matches the key of the id
            // overload.
            string key = ComputeKey(attributes[StandardAttributes.Id].CastTo<int>(), context);
            return JCCache.Instance.AddOrGetExisting<Actor>(key, c_cacheExpiration, () => ActorCreator.Instance.Create(attributes, context));
        }
        string ComputeKey(int id, Context context)
        {
            return JCCache.Instance.ComputeKey(typeof(Actor), id, context);
        }
    }
}
