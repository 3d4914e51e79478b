/*
 * Loads the EventHookDef whose EventName equals the given name, returning it only when Load
 * reports Status.Success and null otherwise.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.BusinessTools
{
    public static class BTEventHookDef
    {
        public static EventHookDef GetFromEventName(string name, Context context)
        {
            var bo = new EventHookDef(context);
            if(bo.Load(new Criterion(BaseEntity.EventHookDef, EventHookDefAttributes.EventName, name)) != Status.Success)
            {
                return null;
            }

            return bo;
        }
    }
}
