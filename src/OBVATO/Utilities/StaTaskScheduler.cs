using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace OBVATO.Utilities
{
    /// <summary>
    /// Simple TaskScheduler that can be used when a set of tasks want to be to run on the same
    /// STA thread.
    /// </summary>
    public sealed class StaTaskScheduler : TaskScheduler, System.IDisposable
    {
        private System.Threading.Thread m_thread;
        private System.Threading.CancellationTokenSource m_cancellationToken;
        private BlockingCollection<Task> m_tasks;
        private System.Action m_initAction;

        public StaTaskScheduler() : this(null)
        {
        }

        public StaTaskScheduler(System.Action initAction)
        {
            // Initialize task and task source
            m_cancellationToken = new System.Threading.CancellationTokenSource();
            m_tasks = new BlockingCollection<Task>();
            // A null initializer becomes an empty delegate so ThreadStart can always invoke it.
            m_initAction = initAction ?? delegate { };

            // Start STA thread
            m_thread = new Thread(ThreadStart);

            // Setting thread as a background thread so it doesn't keep the application alive
            m_thread.IsBackground = true;
            // Apartment state can only be set before Start, so the thread is STA before any task
            // runs.
            m_thread.TrySetApartmentState(ApartmentState.STA);
            m_thread.Start();
        }

        public void Wait()
        {
            if(m_cancellationToken.IsCancellationRequested)
            {
                throw new TaskSchedulerException("Cannot wait after disposal.");
            }

            // Closing the queue lets the worker drain every task already queued and then exit.
            // Join blocks until it has, and cancelling afterwards marks the scheduler disposed.
            m_tasks.CompleteAdding();
            m_thread.Join();
            m_cancellationToken.Cancel();
        }

        public void Dispose()
        {
            if (m_cancellationToken.IsCancellationRequested)
                return;

            // Cancelling makes the worker's consuming loop throw at once, so tasks still in the
            // queue are never run.
            m_tasks.CompleteAdding();
            m_cancellationToken.Cancel();
        }

        public override int MaximumConcurrencyLevel
        {
            // All tasks run on the one worker thread.
            get { return 1; }
        }

        protected override void QueueTask(Task task)
        {
            VerifyNotDisposed();
            m_tasks.Add(task, m_cancellationToken.Token);
        }

        protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
        {
            VerifyNotDisposed();

            // If this thread isn't the scheduler's thread, we don't support inlining
            if (m_thread != Thread.CurrentThread)
            {
                return false;
            }

            // Once cancelled, inlining is declined so no task runs after disposal.
            if (m_cancellationToken.Token.IsCancellationRequested)
            {
                return false;
            }

            TryExecuteTask(task);
            return true;
        }

        protected override IEnumerable<Task> GetScheduledTasks()
        {
            VerifyNotDisposed();
            return m_tasks.ToArray();
        }

        private void ThreadStart()
        {
            try
            {
                // Get our cancellation token
                var token = m_cancellationToken.Token;

                // Invoke the initialization function
                m_initAction();

                // Process tasks while not cancelled
                foreach (var task in m_tasks.GetConsumingEnumerable(token))
                {
                    TryExecuteTask(task);
                }
            }
            catch (System.OperationCanceledException)
            {
                // Scheduler was disposed; stop processing
            }
            finally
            {
                // The worker thread owns the queue and disposes it when its loop ends, by draining
                // or by cancellation.
                m_tasks.Dispose();
            }
        }

        private void VerifyNotDisposed()
        {
            if (m_cancellationToken.IsCancellationRequested)
            {
                throw new System.ObjectDisposedException(GetType().Name);
            }
        }
    }
}
