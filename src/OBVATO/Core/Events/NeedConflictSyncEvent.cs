/*
 * Carries a business object, which the base constructor guarantees is non-null, and adds nothing
 * else.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.Events
{
    public class NeedConflictSyncEvent : BusinessObjectEvent
    {
        public NeedConflictSyncEvent(BusinessObject businessObject)
            : base(businessObject)
        {
        }
    }
}
