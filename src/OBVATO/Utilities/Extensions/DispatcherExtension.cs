/*
 * Runs an action at once on the dispatcher's thread, or queues it asynchronously from any other
 * thread.
 */
using System.Windows.Threading;

namespace OBVATO.Utilities.Extensions
{
	public static class DispatcherExtension
	{
        public static void InvokeOrExecute(this Dispatcher dispatcher, System.Action action, DispatcherPriority priority = DispatcherPriority.Normal)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.BeginInvoke(priority, action);
        }
    }
}
