/*
 * Represents a business object event for job definition state changes, passing the object to the
 * base event.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Core
{
    public class JobDefStateChangeEvent : Events.BusinessObjectEvent
    {
        public JobDefStateChangeEvent(BusinessObject businessObject) : base(businessObject)
        {
        }
    }
}
