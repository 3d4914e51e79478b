/*
 * Subscribes to every HookEvent on the event bus. For each event it loads the event hook
 * definition for the event name in the event's context and runs each configured hook in list
 * order, building each one through EventHookFactory.
 */
using System;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Events;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core
{
    public class EventHookSubcriber : EventSubscriber, DataObjects.IRegister
    {
        private Logger m_logger;

        public EventHookSubcriber()
        {
        }

        public void Register()
        {
            try
            {
                Singleton<EventBus>.Instance.Subscribe<HookEvent>(this.Process);
            }
            catch (Exception e)
            {
                Log.Error(e);
            }
        }

        private void Process(HookEvent hookEvent)
        {
            var eventHook = BTEventHookDef.GetFromEventName(hookEvent.EventName, hookEvent.Context);
            // Events whose name has no configured hooks are ignored.
            if (eventHook == null || eventHook.HookDefinitions == null || eventHook.HookDefinitions.Hooks == null || eventHook.HookDefinitions.Hooks.Count == 0)
            {
                return;
            }

            foreach (var hookDef in eventHook.HookDefinitions.Hooks)
            {
                // Hooks without a registered creator are skipped. Returned statuses are not
                // checked, so a hook that fails with a status does not stop the following hooks.
                var hook = Singleton<EventHookFactory>.Instance.Create(hookDef);
                if (hook != null)
                {
                    hook.Execute(hookDef, hookEvent);
                }
            }
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                {
                    m_logger = Logger.GetLogger("EventHookSubcriber");
                }

                return m_logger;
            }
        }
    }
}
