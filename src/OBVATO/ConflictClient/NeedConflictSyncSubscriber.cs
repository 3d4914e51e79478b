/*
 * Triggers a conflict data sync when a business object raises NeedConflictSyncEvent. Register
 * subscribes ScheduleConflictSynch with CanHandle as the filter, and CanHandle reads the module
 * and import state from the business object's context. Each accepted event calls
 * ConflictSyncHelper.SyncConflict with that context and the object's modification time.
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
    public class NeedConflictSyncSubscriber : EventSubscriber, IRegister
    {
        public NeedConflictSyncSubscriber()
        {
        }

        public void Register()
        {
            Token = Singleton<EventBus>.Instance.Subscribe<NeedConflictSyncEvent>(ScheduleConflictSynch, CanHandle);
        }

        private bool CanHandle(NeedConflictSyncEvent arg)
        {
            ConflictModule.ConflictModule module = ConflictModule.ConflictModule.GetConflictModule(arg.BusinessObject.Context);
            // A missing module returns false.
            if (module == null || !module.IsEnabled)return false;
            if (arg.BusinessObject.Context.IsImportOrMigration()) return false;
            return true;
        }

        private void ScheduleConflictSynch (NeedConflictSyncEvent obj)
        {
            Context moduleContext = obj.BusinessObject.Context;
            // Reading Value throws InvalidOperationException when ModifiedOn is null, so the
            // object must carry a modification time.
            DateTime to = obj.BusinessObject.ModifiedOn.Value;
            ConflictSyncHelper.SyncConflict(moduleContext, to);
        }
    }
}
