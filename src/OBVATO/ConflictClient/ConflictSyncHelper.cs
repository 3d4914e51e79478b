/*
 * Queues work for the remote conflict service by saving one job definition per call. Each public
 * entry point obtains a fresh job context from the module context's creator and passes both
 * contexts to a private builder. The builder reads the conflict module from the module context,
 * fills a parameter object, serializes it to JSON and saves a JobDef in the job context. Sync jobs
 * carry a transaction timestamp at priority 6, and merge jobs carry target and source actor ids at
 * priority 7.
 */
using Newtonsoft.Json;
using System;
using System.Linq.Expressions;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Enhancements;
using OBVATO.Core.Events;
using OBVATO.Core.Extensions;
using OBVATO.Core.Types;
using OBVATO.ConflictModule;
using OBVATO.ConflictModule.Extensions;
using OBVATO.Conflict.Data;
using OBVATO.Utilities;

namespace OBVATO.ConflictClient
{
    /// <summary>
    /// Builds and saves the sync and merge jobs sent to the remote conflict service.
    /// </summary>
    public class ConflictSyncHelper
    {
        /// <summary>
        /// Each call makes a new job context and saves one job in it.
        /// </summary>
        public static void SyncConflict(Context moduleContext, DateTime to)
        {
            var jobDefContext = moduleContext.GetJobContextCreator().Invoke();

            SyncConflict(moduleContext, jobDefContext, to);
        }

        public static void MergeConflictActor(int toActorId, int[] fromActorIds, Context moduleContext)
        {
            // The module settings and keys are still read from moduleContext, while the new job is
            // created in this separate job context.
            var jobDefContext = moduleContext.GetJobContextCreator().Invoke();

            AddMergeConflictActorJob(toActorId, fromActorIds, moduleContext, jobDefContext);
        }

        /// <summary>
        /// Assumes the module exists for this context; a null module throws here.
        /// </summary>
        private static void SyncConflict (Context moduleContext, Context jobDefContext, DateTime to)
        {
            var conflictModule = ConflictModule.ConflictModule.GetConflictModule(moduleContext);
            // The registration key falls back to the source entity key: a null or empty
            // ConflictRegistrationKey sends SourceEntityKey in both fields.
            var param = new SynchConflictJobParams()
            {
                ConflictRegistrationKey = String.IsNullOrEmpty(conflictModule.ConflictRegistrationKey) ? conflictModule.SourceEntityKey : conflictModule.ConflictRegistrationKey,
                SourceEntity = conflictModule.SourceEntityKey,
                TransactionTimestamp = to,
                RemoteConflictApiUrl = conflictModule.ConflictRemoteApiUrl
            };

            // The entity and environment keys come from the module context, not from the job
            // context the JobDef is built in.
            var jobDef = new JobDef(jobDefContext)
            {
                Type = "SynchConflitJob",
                Parameters = JsonConvert.SerializeObject(param),
                EntityKey = moduleContext.GetEntityKey(),
                AppEnvKey = moduleContext.GetAppEnvironmentKey(),
                Priority = 6
            };

            jobDef.Save();
        }

        /// <summary>
        /// The source ids are passed through as given; empty or null arrays are not checked here.
        /// </summary>
        private static void AddMergeConflictActorJob(int toActorId, int[] fromActorIds, Context moduleContext, Context jobDefContext)
        {
            var conflictModule = ConflictModule.ConflictModule.GetConflictModule(moduleContext);
            // The same key fallback as the sync job applies here.
            var param = new MergeActorConflictJobParams()
            {
                ConflictRegistrationKey = String.IsNullOrEmpty(conflictModule.ConflictRegistrationKey) ? conflictModule.SourceEntityKey : conflictModule.ConflictRegistrationKey,
                SourceEntity = conflictModule.SourceEntityKey,
                RemoteConflictApiUrl = conflictModule.ConflictRemoteApiUrl,
                ToActorId = toActorId,
                FromActorIds = fromActorIds
            };

            var jobDef = new JobDef(jobDefContext)
            {
                Type = "MergeActorConflictJob",
                Parameters = JsonConvert.SerializeObject(param),
                EntityKey = moduleContext.GetEntityKey(),
                AppEnvKey = moduleContext.GetAppEnvironmentKey(),
                Priority = 7
            };

            jobDef.Save();
        }
    }
}
