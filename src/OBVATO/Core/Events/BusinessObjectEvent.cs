/*
 * Base for events that carry one business object; the constructor rejects null with
 * ArgumentNullException, and only the constructor can set the object.
 */
using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.Core.Events
{
    public abstract class BusinessObjectEvent : IEvent
    {
        public BusinessObjectEvent(BusinessObject businessObject)
        {
            if (businessObject == null)
                throw new ArgumentNullException("businessObject");

            BusinessObject = businessObject;
        }

        public BusinessObject BusinessObject
        {
            get;
            private set;
        }
    }
}
