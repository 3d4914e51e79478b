using System.Collections.Generic;

namespace JEWebClient.JobItem
{
    /// <summary>
    /// Jobs move from Planned to Running, then end as Completed or WithError. Only Planned jobs are
    /// ever picked up for processing.
    /// </summary>
    public enum JobState
    {
        Planned = 0,
        Running = 1,
        Completed = 2,
        WithError = 3
    }


    /// <summary>
    /// Interface pour la gestion des jobs de JEWebClient
    /// </summary>
    public interface IJobItem
    {
        /// <summary>
        /// Acces au nom du job
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Etat du job
        /// </summary>
        JobState State { get; set; }

        /// <summary>
        /// Compte rendu d'erreur (le cas échéant)
        /// </summary>
        string ResultInfo { get; }

        /// <summary>
        /// Sous-tâche dans le cas ou le job principal est une tâche 
        /// multiple
        /// </summary>
        IEnumerable<IJobItem> MultiJobs { get;  }

        /// <summary>
        /// Exécution du job
        /// </summary>
        void Execute();
    }
}
