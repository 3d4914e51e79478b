/*
 * Helpers that send work either to background tasks or to the WPF dispatcher exposed by
 * Instance.Current. Current is resolved lazily and cached: it takes the application's dispatcher
 * if one exists, otherwise the dispatcher of whichever thread first reads it, unless a caller
 * assigns one. The UI helpers queue or invoke actions on that dispatcher and return tasks tracking
 * them, while DoEvents pumps pending dispatcher work on the calling thread.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace OBVATO.Utilities
{
    public class JCUIDispatcher : Singleton<JCUIDispatcher>
    {
        private Dispatcher m_Dispatcher;
        public Dispatcher Current
        {
            get
            {
                if (m_Dispatcher == null)
                    if (Application.Current != null)
                        m_Dispatcher = Application.Current.Dispatcher;

                if (m_Dispatcher == null)
                {
                    // Dispatcher.CurrentDispatcher belongs to the calling thread, so reading
                    // Current first from a worker thread binds the cache to that thread.
                    m_Dispatcher = Dispatcher.CurrentDispatcher;
                }
                return m_Dispatcher;
            }
            set
            {
                if (m_Dispatcher != value)
                    m_Dispatcher = value;
            }
        }

        /// <summary>
        /// Executes task on a different thread and forgets about it.
        /// </summary>
        /// <param name="task"></param>
        public static Task ExecuteTask(Action task)
        {
            if (Instance.Current == null)
                throw new Exception("UI Dispatcher not Initialized");
            return Task.Factory.StartNew(() => task());
        }

        /// <summary>
        /// Excecutes only when the predecessor task has finished. Doesn't need to catch up with UI
        /// </summary>
        /// <param name="t"></param>
        /// <param name="task"></param>
        public static Task ContinueWithTask(Task t, Action task)
        {
            if (Instance.Current == null)
                throw new Exception("UI Dispatcher not Initialized");
            // ContinueWith without options runs task whether t completed, faulted or was
            // cancelled.
            return t.ContinueWith(x => { task(); });
        }

        /// <summary>
        /// Executes the task on UI thread
        /// </summary>
        /// <param name="task"></param>
        public static Task ExecuteUI(Action task)
        {
            // The returned task completes when the dispatcher has run the action, not when it is
            // queued.
            return Instance.Current.BeginInvoke(task, null).Task;
        }

        public static Task ExecuteNewUI(Action task)
        {
            var staTaskScheduler = new StaTaskScheduler();
            return Task.Factory.StartNew(task, CancellationToken.None, TaskCreationOptions.None, staTaskScheduler);
        }

        /// <summary>
        /// Executes only when the predecessor task has finished
        /// </summary>
        /// <param name="t"></param>
        /// <param name="task"></param>
        public static Task ContinueWithUI(Task t, Action task, bool waitFor = false)
        {
            if (Instance.Current == null)
                throw new Exception("UI Dispatcher not Initialized");
            return ContinueWithTask(t, () =>
            {
                // With waitFor, Invoke blocks the continuation until the UI thread finishes, so
                // the returned task tracks completion; otherwise it completes once the action is
                // queued.
                if (waitFor)
                    Instance.Current.Invoke(task);
                else
                    Instance.Current.BeginInvoke(task);
            });
        }

        public static void DoEvents()
        {
            var frame = new DispatcherFrame();

            // Background priority is below input and rendering, so ExitFrame runs only after
            // higher-priority queued work, and PushFrame keeps processing that work until the
            // frame stops.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);

            Dispatcher.PushFrame(frame);
        }

        private static object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }
    }
}
