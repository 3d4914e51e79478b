using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;


namespace JEWebClient.JobItem
{
    /// <summary>
    /// Processeur de job de génération ValriRio
    /// Permet de traiter successivement plusieurs requêtes de Job
    /// </summary>
    public class JobProcessor
    {
        private Thread m_Processing;

        private volatile bool m_Stopped;

        private Action m_StopCallback;

        private AutoResetEvent m_signal;

        private object m_Lock = new object();

        public JobProcessor()
        {
            WorkerItems = new ThreadSafeObservableCollection<IJobItem>();

            m_signal = new AutoResetEvent(false);

        }

        public void Start()
        {
            if (m_Processing == null)
            {

                // Start is idempotent, so at most one processing thread ever exists.
                m_Processing = new Thread(() => Processing());
                m_Processing.Start();
            }
        }


        public void RequestStop(Action stopCallback)
        {
            m_StopCallback = stopCallback;
            // The flag is set before signalling so the woken loop sees it and exits.
            m_Stopped = true;

            Signal();
        }

        public void Signal()
        {
            m_signal.Set();
        }

        /// <summary>
        /// Ajout d'un job de génération ValriRio
        /// </summary>
        /// <param name="item"></param>
        public void AddJob(IJobItem item)
        {
            lock (m_Lock)
            {
                try
                {
                    // A job with sub-jobs is replaced by them; the parent itself is never queued.
                    if (item.MultiJobs != null && item.MultiJobs.Any())
                    {
                        // Ajouter les sous jobs d'un job global
                        foreach (var subJob in item.MultiJobs)
                        {
                            WorkerItems.Add(subJob);
                            Signal();
                        }
                    }
                    else
                    {
                        WorkerItems.Add(item);
                        Signal();
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Suppression d'un job
        /// </summary>
        /// <param name="item"></param>
        public void RemoveJob(IJobItem item)
        {
            lock (m_Lock)
            {
                try
                {

                    if (item.MultiJobs != null && item.MultiJobs.Any())
                    {
                        // Retirer les sous jobs d'un job global
                        foreach (var subJob in item.MultiJobs)
                        {
                            WorkerItems.Remove(subJob);
                        }
                    }
                    else
                    {
                        WorkerItems.Remove(item);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Boucle de traitement des jobs en mode threadé
        /// </summary>
        private void Processing()
        {
            while (!m_Stopped)
            {

                // Process next running task ;
                // Returns false when no pending task. In that case wait for next signal for possibly 10 seconds
                if (ProcessNext())
                {
                    Thread.Sleep(500);
                }
                else
                {
                    // The 10-second timeout makes the loop re-check the stop flag and the queue
                    // even when no signal arrives.
                    m_signal.WaitOne(10000);
                }
                // Clears any signal raised during the job; the next queue scan still finds pending
                // work, so no job is lost.
                m_signal.Reset();
            }

            // The callback runs on the processing thread after the loop ends.
            if (m_StopCallback != null)
            {
                m_StopCallback();
            }

        }

        /// <summary>
        /// Traitement du job suivant s'il existe (suivant l'état du job)
        /// </summary>
        /// <returns></returns>
        private bool ProcessNext()
        {
            IJobItem job = null;
            lock (m_Lock)
            {
                // Only the lookup is locked, so AddJob is not blocked while a job executes.
                job = WorkerItems.FirstOrDefault(x => x.State == JobState.Planned);
            }
            if (job != null)
            {
                job.State = JobState.Running;
                try
                {
                    job.Execute();
                }
                catch
                {
                    job.State = JobState.WithError;
                }
                // When a job sets its own final state during Execute, that state is kept.
                // Otherwise a non-empty ResultInfo marks the job WithError.
                if (job.State == JobState.Running)
                    job.State = string.IsNullOrEmpty(job.ResultInfo) ? JobState.Completed : JobState.WithError;
                return true;
            }
            return false;

        }
        /// <summary>
        /// Collection de jobs à traiter
        /// </summary>
        public ThreadSafeObservableCollection<IJobItem> WorkerItems { get; private set; }
    }
}
