using System.ComponentModel;
using OBVATO.Core.DataAccess;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The hooks run when an event of the program is raised (EventHookSubcriber): the name of the
    /// event and its hook definitions (HookDefs, kept as JSON by its data access class).
    /// </summary>
    public class EventHookDef : BusinessObject
    {
        private HookDefs m_hookedDefs;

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

        /// <summary>
        /// A hook added to or changed in the definitions held is a change of the object, so that
        /// its save writes it.
        /// </summary>
        public HookDefs HookDefinitions
        {
            get
            {
                HookDefs hookDefs = Attributes[EventHookDefAttributes.HookDefinitions] as HookDefs;
                Hook(hookDefs);
                return hookDefs;
            }
            set
            {
                SetAttribute(EventHookDefAttributes.HookDefinitions, value);
                Hook(value);
            }
        }

        #endregion

        private void Hook(HookDefs hookDefs)
        {
            if (ReferenceEquals(hookDefs, m_hookedDefs))
                return;

            RemoveHandler(m_hookedDefs, OnHookDefinitionsChanged);
            m_hookedDefs = hookDefs;
            AddHandler(m_hookedDefs, OnHookDefinitionsChanged);
        }

        private void OnHookDefinitionsChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(HookDefinitions));
        }
    }
}
