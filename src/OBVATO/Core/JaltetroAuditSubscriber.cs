/*
 * Subscribes to JaltetroDocSavedEvent on the event bus, with CanHandle as the filter and AddAudit
 * as the handler, and keeps the subscription token in Token.
 */
using OBVATO.Core.Events;
using OBVATO.Utilities;

namespace OBVATO.Core
{
    public class JaltetroAuditSubscriber : EventSubscriber, DataObjects.IRegister
    {
        public JaltetroAuditSubscriber()
        {

        }

        public void Register()
        {
            this.Token = Singleton<EventBus>.Instance.Subscribe<JaltetroDocSavedEvent>(AddAudit, CanHandle);
        }

        private bool CanHandle(JaltetroDocSavedEvent arg)
        {
            return false;
        }

        private void AddAudit(JaltetroDocSavedEvent obj)
        {
        }
    }
}
