/*
 * Builds CorpoActor objects in one of two ways: by loading one row by id, or by wrapping
 * attributes already read by a collection.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class CorpoActorCreator : Singleton<CorpoActorCreator>, IBusinessObjectCreator<CorpoActor>, IBusinessObjectCreator
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public CorpoActor Create(int id, Context context)
        {
            CorpoActor item = new CorpoActor(id, context);
            // Load runs right away, and only Status.Success returns the item; every other status
            // gives null.
            return item.Load() == Status.Success ? item : null;
        }

        public CorpoActor Create(JCAttributeCollection attributes, Context context)
        {
            // Wraps the given attributes without calling Load, so no storage read happens.
            return new CorpoActor(attributes, context);
        }

        /// <summary>
        /// The untyped interface members forward to the typed ones, so both share the same
        /// load-or-null rule.
        /// </summary>
        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
