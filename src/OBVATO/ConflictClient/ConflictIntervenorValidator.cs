/*
 * Schedules a background conflict-validation job when a matter is opened or its intervenors
 * change. Register subscribes ProcessIntervenorChanged to hook events with CanHandle as the
 * filter. The handler gathers added and removed actor ids, serializes them with the matter id into
 * job parameters and saves a job definition.
 */
using Newtonsoft.Json;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Utilities.Extensions;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Events;
using OBVATO.Core.Extensions;
using OBVATO.Core.Types;
using OBVATO.ConflictModule;
using OBVATO.ConflictModule.Extensions;
using OBVATO.Conflict.Data;
using OBVATO.Utilities;

namespace OBVATO.ConflictClient
{
    public class ConflictIntervenorValidator : EventSubscriber, IRegister
    {
        public ConflictIntervenorValidator()
        {
        }

        public void Register()
        {
            // Token keeps the subscription returned by the bus.
            Token = Singleton<EventBus>.Instance.Subscribe<HookEvent>(ProcessIntervenorChanged, CanHandle);
        }

        private bool CanHandle(HookEvent ev)
        {
            // Any other hook event name is rejected before the context is read.
            if (!ev.EventName.Equals("MatterIntervenantChanged") && !ev.EventName.Equals("OpeningMatter")) return false;
            if (ev.Context.IsImportOrMigration()) return false;

            var module = ConflictModule.ConflictModule.GetConflictModule(ev.Context);
            if (module == null || !module.IsEnabled) return false;

            // A context with no licencing validator entry, or one of another type, skips the
            // event.
            var validator = ev.Context["LicencingValidator"] as ILicencingValidator;
            if (validator == null) return false;

            return validator.IsRegistered("MATTERCONFLIT");
        }

        private void ProcessIntervenorChanged(HookEvent ev)
        {
            try
            {
                var matterId = ev.EventParams.MatterId;
                int[] addedIds = null;
                int[] removedIds = null;
                if (ev.EventName.Equals("OpeningMatter"))
                {
                    // An opened matter has no change delta, so every current intervenor counts as
                    // added, and Distinct collapses repeats: actor ids 4, 4, 9 become 4, 9.
                    var matter = Singleton<MatterCreator>.Instance.Create(matterId, ev.Context);
                    addedIds = matter.Intervenors.Select(x => x.ActorId).Distinct().ToArray();
                }
                else
                {
                    var param = ev.EventParams.CastTo<IntervenorHookEventParams>();

                    // A change event with both lists null or empty schedules no job.
                    if ((param.AddedIntervenorActorIds == null || !param.AddedIntervenorActorIds.Any()) &&
                        (param.RemovedIntervenorActorIds == null || !param.RemovedIntervenorActorIds.Any())) return;

                    addedIds = param.AddedIntervenorActorIds;
                    removedIds = param.RemovedIntervenorActorIds;
                }

                // Stays null when the module is missing or disabled.
                List<GenericFilterForm> defaultCustomViewParams = null;
                var module = ConflictModule.ConflictModule.GetConflictModule(ev.Context);
                if (module != null && module.IsEnabled)
                {
                    defaultCustomViewParams = module.GetDefaultCustomViewParams();
                }

                var jParams = new ValidateIntervenorConflictJobParams()
                {
                    TransactionTimestamp = ev.Context.Storage.GetCurrentTime(),
                    MatterId = matterId,
                    AddedIntervenorActorIds = addedIds ?? new int[] { },
                    DeletedIntervenorActorIds = removedIds ?? new int[] { },
                    DefaultCustomViewParams = defaultCustomViewParams
                };

                var jobDef = new JobDef(ev.Context.GetJobContextCreator()())
                {
                    Type = "ValidateIntervenorConflictJob",
                    Parameters = JsonConvert.SerializeObject(jParams),
                    EntityKey = ev.Context.GetEntityKey(),
                    AppEnvKey = ev.Context.GetAppEnvironmentKey(),
                    Priority = 7
                };
                jobDef.Save();
            }
            catch 
            {
                // Any exception while loading the matter or saving the job ends the handler
                // without scheduling a job.
                return;
            }
        }
    }
}
