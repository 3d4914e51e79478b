/*
 * Passes actor merges on to the conflict data. Register subscribes ScheduleConflictMergeActor to
 * MergeActorEvent, with CanHandle as the filter. Each accepted event hands its target actor id,
 * source actor ids and context to ConflictSyncHelper.MergeConflictActor.
 */
using System;
using OBVATO.Utilities;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Enhancements;
using OBVATO.Core.Events;
using OBVATO.Core.Extensions;
using OBVATO.Core.Types;
using OBVATO.ConflictModule;
using OBVATO.Conflict.Data;
using OBVATO.Utilities;

namespace OBVATO.ConflictClient
{
    public class MergeActorSubscriber : EventSubscriber, IRegister
    {
        public MergeActorSubscriber()
        {
        }

        public void Register()
        {
            Token = Singleton<EventBus>.Instance.Subscribe<MergeActorEvent>(ScheduleConflictMergeActor, CanHandle);
        }

        private bool CanHandle(MergeActorEvent arg)
        {
            var module = ConflictModule.ConflictModule.GetConflictModule(arg.Context);
            // A missing module returns false.
            if (module == null || !module.IsEnabled) return false;
            // Events raised during import or migration are ignored, even when the module is
            // enabled.
            if (arg.Context.IsImportOrMigration()) return false;
            return true;
        }

        private void ScheduleConflictMergeActor(MergeActorEvent eventObject)
        {
            ConflictSyncHelper.MergeConflictActor(eventObject.ToActorId, eventObject.FromActorIds, eventObject.Context);
        }
    }
}
