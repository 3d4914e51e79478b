/*
 * Caches one EntitiesModule per context and keeps the settings behind the entity transfer
 * schedule: for each application environment it stores, in one shared GedTransfertMetadata
 * dictionary, a last start time and the entity whose turn it is. ScheduleNextEntityTransfer works
 * inside a transaction and a lock for that environment. It walks the active entities of the
 * environment in ascending id order from that stored pointer and saves one transfer job for the
 * first entity that has none yet. The other Get/Set pairs read and write this pointer, the last
 * start, an update flag and two synch dates through Settings.
 */
using OBVATO.Core.Events;
using OBVATO.Core.Filter;
using OBVATO.Core.Layout;
using OBVATO.Core.MultiEntities;
using OBVATO.Core.MultiEntities.MetaData;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Types;
using System.Collections.Generic;
using System.Linq;
using static OBVATO.Core.Storage.DbStorage;

namespace OBVATO.Core.DataObjects
{
    public class EntitiesModule : Module
    {
        public const string c_ModuleName = "Entities";

        // Pour le stockage des paramètres du module
        private const string c_SettingVersion = "1.0";
        private const string c_SettingKey = "";

        // Durée du cache
        private const int c_CacheExpirationTime = 15; // minutes

        public EntitiesModule(Module module) :
            base(module, c_ModuleName, new System.Version(c_SettingVersion), c_SettingKey)
        {
        }

        public EntitiesModule(Context context) :
            base(context, c_ModuleName, new System.Version(c_SettingVersion), c_SettingKey)
        {
        }

        /// <summary>
        /// Retourne le module pour un contexte en cache
        /// </summary>
        public static EntitiesModule GetEntitiesModule(Context context)
        {
            // A null context falls back to the current context of Contexts; if that is null too,
            // null is returned.
            if(context == null)
            {
                context = Singleton<Contexts>.Instance.CurrentContext;
            }

            if (context != null)
            {
                // The key depends on the context passed in, so each context gets its own cached
                // instance.
                string cacheKey = Singleton<JCCache>.Instance.ComputeKey(typeof(FeaturePermission), 0, context, string.Empty);
                EntitiesModule entitiesModule = Singleton<JCCache>.Instance.AddOrGetExisting(cacheKey, c_CacheExpirationTime, () => CreateEntitiesModule(context));

				// CreateEntitiesModule yields null when Initialize fails; the module is then built
				// once more outside the cache, and that attempt can still return null.
				if (entitiesModule == null)
                    entitiesModule = CreateEntitiesModule(context);

                return entitiesModule;
            }

			return null;
		}

		/// <summary>
		/// Schéduler le prochain transfert
		/// </summary>
		public Status ScheduleNextEntityTransfer(System.DateTime endTime, int appEnvId)
        {
            // 0 is rejected as an environment id before any lock or query.
            if (appEnvId == 0)
                return Status.Invalid;

            // The lock, the entity lookup, the pointer updates and the job save all run inside one
            // storage transaction.
            return Context.Storage.Transaction(() =>
            {
                // The lock name carries appEnvId, so schedulers for different environments don't
                // block each other; any status other than Ok is returned as is.
                Status status = Context.Storage.SetLock(string.Format("OBVATO.MutiEntities.Services.ScheduleNextEntityTransfer_{0}", appEnvId), true);
                if (status != Status.Ok)
                    return status;

				EntityCollection entities = new EntityCollection(Context);
				// Only active entities belonging to appEnvId are candidates.
				Criteria applicableEntityCriteria = new Criteria();
				applicableEntityCriteria.Add(new Criterion(
					MultiEntitiesEnum.Entity, 
					EntityAttributes.IsActive, 
					true),
					Criteria.LogicalOperartors.And);
				applicableEntityCriteria.Add(new Criterion(
					MultiEntitiesEnum.Entity, 
					EntityAttributes.AppEnvId, 
					appEnvId),
					Criteria.LogicalOperartors.And);
				
				List<int> entityIds = entities.GetIds(StandardAttributes.None, applicableEntityCriteria, true);

				// null from GetIds is treated as a failure (Bug); an empty list means the
				// environment has no active entity (NoData).
				if (entityIds == null)
					return Status.Bug;

				if (entityIds.Count == 0)
					return Status.NoData;

                // Round-robin: each pass moves the stored pointer to the next entity and stops at
                // the first one without an existing job of this kind, or once every entity has
                // been tried.
                bool shouldLoop = false;
                int? firstAttemptEntityId = null;
                int attempts = 0;
				do
                {
                    // The pointer is read again on each pass because the previous pass saved it;
                    // the id read on the first pass is kept so a full turn can be detected.
                    int currentEntityId = GetCurrentEntityId(appEnvId);
                    if (firstAttemptEntityId == null)
                        firstAttemptEntityId = currentEntityId;

					SortedSet<int> orderedEntityIds = new SortedSet<int>(entityIds);

					int nextEntityId = 0;
					// Takes the next higher id and wraps to the smallest. With ids {3, 7, 12}:
					// current 7 gives 12; current 12 finds none, FirstOrDefault gives 0, and 3 is
					// taken; a stored 0 starts at 3.
					nextEntityId = orderedEntityIds.Where(x => x > currentEntityId).FirstOrDefault();

					if (nextEntityId == 0)
						nextEntityId = orderedEntityIds.First();

					// The pointer is saved even when this entity turns out to be skipped, so the
					// next call starts after it.
					SetCurrentEntityId(appEnvId, nextEntityId);

					Entity entity = Singleton<EntityCreator>.Instance.Create(nextEntityId, Context);

					// The job carries the entity id and end time as JSON, plus the keys of the
					// entity and of its environment.
					EntityGedTransferJobParams parameters = new EntityGedTransferJobParams();
					parameters.EntityId = nextEntityId;
					parameters.EndTime = endTime;
					
					JobDef jobDef = new JobDef(Context);
					jobDef.Parameters = Newtonsoft.Json.JsonConvert.SerializeObject(parameters);
					jobDef.HostId = 0;
					jobDef.EntityKey = entity.Key;
					jobDef.AppEnvKey = entity.AppEnvRef.AppEnvKey;
					jobDef.Type = "EntityGedTransferJob";

                    if (OBVATO.Core.MultiEntities.BusinessTools.BTJobDef.AlreadyExists(jobDef))
                    {
                        // Loops while the turn hasn't come back to the starting id and fewer
                        // attempts than entities were made. With {3, 7, 12}, a start at 7 and jobs
                        // for all: 12 (attempt 1), 3 (attempt 2), then 7 equals the start and the
                        // loop ends. Nothing is saved then, and status keeps the Ok from SetLock.
                        shouldLoop = nextEntityId != firstAttemptEntityId.GetValueOrDefault() && ++attempts < entityIds.Count;
                    } else
                    {
                        shouldLoop = false;
                        // A save ends the loop, and its status becomes the method's result.
                        status = jobDef.Save();
                    }

                } while (shouldLoop);

				return status;
            }, false, false);
        }

        public GedTransferInfo GetGedTransferInfo(int appEnvId)
        {
            // All environments share one stored dictionary keyed by appEnvId; a missing setting
            // starts an empty one.
            GedTransferMetadata metaData = Settings.GetSettingValue("GedTransfertMetadata", 0, 0).CastTo<GedTransferMetadata>();
            
            if (metaData == null)
                metaData = new GedTransferMetadata() { EnvironmentGedTransferInfo = new Dictionary<int, GedTransferInfo>() };

            // For an unknown environment, an entry with LastStart at DateTime.MinValue is added
            // and the whole dictionary is written back, so this getter can write.
            if(!metaData.EnvironmentGedTransferInfo.ContainsKey(appEnvId))
            {
#pragma warning disable CS0618 // Le type ou le membre a la valeur Obsolete
                metaData.EnvironmentGedTransferInfo[appEnvId] = new GedTransferInfo() { LastStart = System.DateTime.MinValue };
#pragma warning restore CS0618 // Le type ou le membre a la valeur Obsolete
                Settings.SetSettingValue("GedTransfertMetadata", metaData, 0, 0);
            }

            return metaData.EnvironmentGedTransferInfo[appEnvId];
        }

		public System.DateTime GetLastStart(int appEnvId)
        {
            GedTransferInfo gtInfo = GetGedTransferInfo(appEnvId);

            if (gtInfo == null)
                return System.DateTime.MinValue;
			
#pragma warning disable CS0618 // Le type ou le membre a la valeur Obsolete
			// LastStart is nullable; when it is unset it reads as DateTime.MinValue.
			return gtInfo.LastStart.GetValueOrDefault(System.DateTime.MinValue);
#pragma warning restore CS0618 // Le type ou le membre a la valeur Obsolete
        }

        public void SetLastStart(int appEnvId, System.DateTime lastStartTime)
        {
			// Same load-or-create steps as GetGedTransferInfo, except that a new entry gets no
			// LastStart until it is set just below.
			GedTransferMetadata metaData = Settings.GetSettingValue("GedTransfertMetadata", 0, 0).CastTo<GedTransferMetadata>();

			if (metaData == null)
				metaData = new GedTransferMetadata() { EnvironmentGedTransferInfo = new Dictionary<int, GedTransferInfo>() };

			if (!metaData.EnvironmentGedTransferInfo.ContainsKey(appEnvId))
			{
				metaData.EnvironmentGedTransferInfo[appEnvId] = new GedTransferInfo() ;
			}

			metaData.EnvironmentGedTransferInfo[appEnvId].LastStart = lastStartTime;
			Settings.SetSettingValue("GedTransfertMetadata", metaData.Clone(), 0, 0);
        }

        public void SetCanRunUpdates(bool canRunUpdates)
        {
            Settings.SetSettingValue("CanRunUpdates", canRunUpdates, 0, 0);
        }

		public bool GetCanRunUpdates()
        {
            return Settings.GetSettingValue("CanRunUpdates", 0, 0).CastTo(true);
        }

        public int GetCurrentEntityId(int appEnvId)
        {
            // Goes through GetGedTransferInfo, so asking about an unknown environment stores an
            // entry for it and returns that entry's CurrentEntityId as created.
            GedTransferInfo gtInfo = GetGedTransferInfo(appEnvId);

            if (gtInfo == null)
                return 0;
            
            return gtInfo.CurrentEntityId;
        }

		public void SetCurrentEntityId(int appEnvId, int currentEntityId)
		{
			// Rewrites the whole shared dictionary; ScheduleNextEntityTransfer calls it once per
			// loop pass.
			GedTransferMetadata metaData = Settings.GetSettingValue("GedTransfertMetadata", 0, 0).CastTo<GedTransferMetadata>();

			if (metaData == null)
				metaData = new GedTransferMetadata() { EnvironmentGedTransferInfo = new Dictionary<int, GedTransferInfo>() };

			if (!metaData.EnvironmentGedTransferInfo.ContainsKey(appEnvId))
			{
				metaData.EnvironmentGedTransferInfo[appEnvId] = new GedTransferInfo();
			}

			metaData.EnvironmentGedTransferInfo[appEnvId].CurrentEntityId = currentEntityId;
			Settings.SetSettingValue("GedTransfertMetadata", metaData.Clone(), 0, 0);
		}

		/// <summary>
		/// Retourne la date de la dernière synchronisation infra pour entity
		/// </summary>
		public System.DateTime? GetLastEntityInfraSynch()
        {
            // Returns null when the setting doesn't exist; otherwise the stored value cast to a
            // nullable date.
            Setting setting = Settings.GetSetting("LastEntityInfraSynch", 0, 0);
            if(setting != null)
            {
                return setting.Value.CastTo<System.DateTime?>();
            }
            return null;
        }

		/// <summary>
		/// Initialise la date de la dernière synchronisation infra pour entity
		/// </summary>
		/// <param name="dateTime"></param>
		public bool SetLastEntityInfraSynch(System.DateTime? dateTime)
        {
            // Only updates an existing setting: when there is none, nothing is created and false
            // is returned; otherwise the result of SaveSettings is returned.
            Setting setting = Settings.GetSetting("LastEntityInfraSynch", 0, 0);
            if (setting != null)
            {
                setting.Value = dateTime;
                return Settings.SaveSettings();
            }
            return false;
        }

		/// <summary>
		/// Retourne la date de la dernière synchronisation infra pour appEnv
		/// </summary>
		public System.DateTime? GetLastAppEnvInfraSynch()
        {
            Setting setting = Settings.GetSetting("LastAppEnvInfraSynch", 0, 0);
            if (setting != null)
            {
                return setting.Value.CastTo<System.DateTime?>();
            }
            return null;
        }

		/// <summary>
		/// Initialise la date de la dernière synchronisation infra pour appEnv
		/// </summary>
		/// <param name="dateTime"></param>
		public bool SetLastAppEnvInfraSynch(System.DateTime? dateTime)
        {
            // Same rule as SetLastEntityInfraSynch: when there is no setting, nothing is written
            // and false is returned.
            Setting setting = Settings.GetSetting("LastAppEnvInfraSynch", 0, 0);
            if (setting != null)
            {
                setting.Value = dateTime;
                return Settings.SaveSettings();
            }
            return false;
        }

        /// <summary>
        /// Factory used by the cache; returns null instead of a module whose Initialize failed.
        /// </summary>
        private static EntitiesModule CreateEntitiesModule(Context context)
        {
            EntitiesModule entitiesModule = new EntitiesModule(context);
            if (!entitiesModule.Initialize())
                entitiesModule = null;
            return entitiesModule;
        }
    }
}
