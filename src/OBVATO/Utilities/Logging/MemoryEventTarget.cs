/*
 * An NLog target that hands each written event to the EventReceived subscribers instead of storing
 * it; with no subscribers the event is dropped.
 */
using System;
using NLog;
using NLog.Targets;

namespace OBVATO.Utilities.Logging
{
    public class MemoryEventTarget : Target
    {
        public event Action<LogEventInfo> EventReceived;

        protected override void Write(LogEventInfo logEvent)
        {
            if (EventReceived != null)
            {
                EventReceived(logEvent);
            }
        }
    }
}
