/*
 * Holds event hook definitions, each created through the event hook definition creator and stored
 * with DAEventHookDef. Items are left as created, taking nothing from a parent even when the
 * collection is built under one.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EventHookDefCollection : BusinessObjectCollection<EventHookDef>
    {
        public EventHookDefCollection(Context context = null) : base(context)
        {
        }

        public EventHookDefCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<EventHookDef> InstanceCreator
        {
            get { return Singleton<EventHookDefCreator>.Instance; }
        }

        protected override void InitializeInstance(EventHookDef instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAEventHookDef(Context.Storage);
        }
    }
}
