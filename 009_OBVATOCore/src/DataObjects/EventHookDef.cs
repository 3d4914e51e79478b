using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The hooks run when an event of the program is raised (EventHookSubcriber): the name of the
    /// event and its hook definitions (HookDefs, kept as JSON by its data access class).
    /// </summary>
    public class EventHookDef : BusinessObject
    {
        public EventHookDef(Context context = null) : base(context)
        {
        }

        public EventHookDef(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public EventHookDef(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAEventHookDef(Context.Storage);
        }

        public override string ToString()
        {
            return EventName ?? string.Empty;
        }

        #region Properties

        public string EventName
        {
            get { return Attributes[EventHookDefAttributes.EventName] as string; }
            set { SetAttribute(EventHookDefAttributes.EventName, value); }
        }

        public HookDefs HookDefinitions
        {
            get { return Attributes[EventHookDefAttributes.HookDefinitions] as HookDefs; }
            set { SetAttribute(EventHookDefAttributes.HookDefinitions, value); }
        }

        #endregion
    }
}
