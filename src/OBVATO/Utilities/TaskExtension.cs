using System;
using System.Threading.Tasks;

namespace OBVATO.Utilities
{
    public static class TaskExtension
    {
        /// <summary>
        /// Queues the action on the UI dispatcher once the task has ended (see
        /// JCUIDispatcher.ContinueWithUI).
        /// </summary>
        public static Task ContinueWithUI(this Task task, Action action)
        {
            return JCUIDispatcher.ContinueWithUI(task, action, false);
        }
    }
}
