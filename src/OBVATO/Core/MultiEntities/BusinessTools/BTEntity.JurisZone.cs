/*
 * Static helpers on the entity business class that find, create and switch between a main entity
 * and its companion JurisZone entity, whose key is the main key plus "_jz". Entity records are
 * read from a multi-entities configuration context derived from whichever entity context is passed
 * in, and contexts to an entity's own database are then built from those records. When no
 * companion exists, CreateJurisZoneEntity provisions it in a fixed order (register, database user
 * and database on the host, template restore, owner, paths, parent, URLs, licensing,
 * synchronization, info bureau naming) and stops with null at the first failing step. The same
 * partial class also clears entity owners on local or remote infrastructure, works out an entity's
 * next update window, schedules clone jobs, builds a user-scoped context for permission checks,
 * and renames an entity key together with its database and document folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OBVATO.AuthenticationApi.Client;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.MultiEntities.BusinessTools.infrastructure;
using OBVATO.Core.MultiEntities.BusinessTools.utils;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.Core.Report.Chronolex;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Expressions;
using OBVATO.Globalization;
using OBVATO.Licensing;
using OBVATO.Licensing.LicensingSvc;
using OBVATO.Licensing.Management;
using OBVATO.Utilities;
using OBVATO.Utilities.Enums;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Extern;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Logging;
using OBVATO.WebApi.Client;
using OBVATO.WebApi.DataContracts.Data.ClientScriptRunner;
using CopyFileCS = OBVATO.Utilities.BO.Scheduler.Command.CopyFile;
using ExecuteSqlFileCS = OBVATO.Core.Storage.Command.ExecuteSqlFile;
using Property = OBVATO.Expressions.Elements.Property;
using RunProcCS = OBVATO.Utilities.BO.Process.Command.RunProc;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public partial class BTEntity
    {
        #region Functions

        /// <summary>
        /// Gets the active entities of the environment
        /// </summary>
        /// <param name="environment"></param>
        /// <param name="considerVersion"></param>
        /// <returns></returns>
		public static IEnumerable<Entity> GetEntities(AppEnvironment environment, bool considerVersion)
        {
            // The collection is bound to the environment's context and is itself returned as the
            // sequence when loading succeeds.
            EntityCollection entities = new EntityCollection(environment.Context);

            Criteria filter = new Criteria();
            // With considerVersion the filter reads (AppEnvId = environment.Id AND FixedVersion IS
            // NULL AND IsActive) OR FixedVersion = environment.AppVersion. The OR branch matches
            // on the fixed version alone.
            if (considerVersion)
            {
                Criteria criteria = new Criteria();
                criteria.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.AppEnvId, environment.Id));
                criteria.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.FixedVersion, null,
                    Criterion.Operators.IsNull));
                criteria.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.IsActive, true));
                filter.Add(criteria);

                // The Or operator joins this single criterion to the grouped criteria added just
                // above, not to each of them separately.
                filter.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.FixedVersion, environment.AppVersion),
                    Criteria.LogicalOperartors.Or);
            }
            else
            {
                // Without version handling only the environment id and the active flag are
                // matched, so fixed-version entities of this environment are included.
                filter.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.AppEnvId, environment.Id));
                filter.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.IsActive, true));
            }

            Status stat = entities.Load(filter, 0, 0);
            // Any status other than Ok yields null rather than an empty sequence, so callers have
            // to test for null.
            if (stat != Status.Ok)
            {
                return null;
            }

            return entities;
        }

        #region JurisZone

		/// <summary>
		/// Récupère le context JurisZone correspondant au context de l'entité passée en paramètre
		/// </summary>
		/// <param name="entityContext"></param>
		/// <returns></returns>
		public static Context GetJurisZoneContext(Context entityContext)
		{
			Context result = null;

            using (LoggerHelper.CreateMethodLogger(Log, "GetJurisZoneContext"))
            {
                // Entity records live in the multi-entities configuration store, not in the
                // entity's own database, so lookups go through a context created from that
                // configuration.
                Context multiDBContext = MultiEntitiesContextExtensions.GetMultiEntitiesConfig(entityContext).CreateContext();
                string entityKey = entityContext.GetEntityKey();
                Entity entity = GetEntity(entityKey, multiDBContext);
                // The companion is looked up by the main key plus "_jz"; null means it was never
                // created, and the full provisioning below runs.
                Entity jzEntity = GetJurisZoneEntity(entityKey, multiDBContext);
                if (jzEntity == null)
                {
                    result = CreateJurisZoneEntity(entityContext, multiDBContext, entity);
                }
                else
                {
                    // An existing record of another type is retagged as JurisZone and saved before
                    // its context is built. The save status is not checked.
                    if (jzEntity.EntityType != EntityType.JurisZone)
                    {
                        jzEntity.EntityType = EntityType.JurisZone;
                        jzEntity.Save();
                    }

                    result = CreateContext(jzEntity);
                }

                // The caller's login is mapped to the user with the same name in the JurisZone
                // database, so the returned context acts as that user. If no such user is found,
                // the login set by CreateContext is kept.
                if (result != null && entityContext.CurrentLoginId != 0)
                {
                    var userLogin = entityContext.GetCurrentUserLogin();
                    if (userLogin != null)
                    {
                        var correspondingUserLogin = BTUserLogin.FindByUserName(userLogin.UserName, true, result);
                        if (correspondingUserLogin != null)
                        {
                            result.CurrentLoginId = correspondingUserLogin.Id;
                            result.CurrentUserCode = correspondingUserLogin.UserCode;
                        }
                    }

                }
            }

			// Null here means provisioning or context creation failed.
			return result;
		}

		/// <summary>
		/// Récupère le context de l'entité principale à partir du context de l'entité JurisZone passé en paramètre
		/// </summary>
		/// <param name="jzEntityContext"></param>
		/// <returns></returns>
		public static Context GetMainEntityContextFromJurisZone(Context jzEntityContext)
		{
            Context result = null;
		    using (LoggerHelper.CreateMethodLogger(Log, "GetMainEntityContextFromJurisZone"))
		    {
		        // The configuration context is derived from the JurisZone context in the same way
		        // as in GetJurisZoneContext.
		        Context multiDBContext = MultiEntitiesContextExtensions.GetMultiEntitiesConfig(jzEntityContext).CreateContext();
		        string entityKey = jzEntityContext.GetEntityKey();
		        Entity entity = GetEntity(entityKey, multiDBContext);
		        // The main entity is found by stripping the suffix from the JurisZone key; when no
		        // record matches, the method returns null.
		        Entity mainEntity = GetMainEntityFromJurisZone(entityKey, multiDBContext);
		        if (mainEntity != null)
		        {
		            result = CreateContext(mainEntity);
		        }
		    }

		    return result;
		}

        private static Entity GetMainEntityFromJurisZone(string jzEntityKey, Context multiDBcontext)
		{
		    // Expects a key ending in the three-character suffix added by GetJurisZoneEntityKey,
		    // e.g. "ACME_jz" becomes "ACME". A key shorter than three characters makes Substring
		    // throw ArgumentOutOfRangeException.
		    string entityKey = jzEntityKey.Substring(0, jzEntityKey.Length - 3);
            return GetEntity(entityKey, multiDBcontext);
		}

        /// <summary>
        /// Removes the current owner.
        /// Thios function MUST only be used when changing the owner when a file is moved.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="currentOwner">The current owner.</param>
        /// <returns>Returns an error code.</returns>
        public static Status RemoveCurrentOwner(Entity entity, string currentOwner)
        {
            // An empty owner name means there is nothing to remove, and the entity is left
            // untouched.
            if (string.IsNullOrEmpty(currentOwner))
                return Status.Ok;

            // On local infrastructure the owner is removed from both the configuration store and
            // the entity's own database, each inside its own transaction.
            if (!MultiEntitiesContextExtensions.GetIsRemoteInfra(entity.Context).GetValueOrDefault())
            {
                var status = Status.Ok;
                var owner = entity.Owner;
                var context = CreateContext(entity, null, false);
                // A null context means the entity database could not be reached, and nothing has
                // been changed at that point.
                if (context == null)
                    return Status.ConnexionFailed;
                var storageRef = entity.Context.Storage.NewReference();
                var storage = context.Storage.NewReference();
                try
                {
                    storageRef.Open(false);
                    storage.Open(false);
                    // Both transactions are opened before the overload runs, so that the owner
                    // removal in the entity database and the cleared Owner on the record resolve
                    // with the same status.
                    storageRef.BeginTransaction();
                    storage.BeginTransaction();
                    status = RemoveCurrentOwner(entity, context);
                    if (status == Status.Ok)
                    {
                        entity.Owner = null;
                        status = entity.Save();
                    }
                    // Both transactions receive the same status, so they end together.
                    storageRef.EndTransaction(status);
                    storage.EndTransaction(status);
                    storageRef.Close();
                    storage.Close();
                }
                catch (Exception ex)
                {
                    // On an exception the returned status comes from closing the configuration
                    // store with that exception. The result of the second close is ignored.
                    status = storageRef.Close(ex);
                    storage.Close(ex);
                }
                // The in-memory Owner is put back on any failure, so the object keeps the value
                // that stays stored.
                if (status != Status.Ok)
                    entity.Owner = owner;
                return status;
            }
            else
            {
                bool transactionOk;
                // On remote infrastructure the owner is first removed from the entity database.
                // The transactionOk flag is then passed to InfraSynchHelper.RemoveOwner, which
                // produces the returned status.
                RemoveEntityOwner(currentOwner, CreateContext(entity, null, false), out transactionOk);
                return MultiEntities.utils.InfraSynchHelper.RemoveOwner(entity, currentOwner, transactionOk);
            }
        }


        /// <summary>
        /// Removes the owner for remote entity.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="currentUserName">Name of the current user.</param>
        /// <param name="removeCurrentAccess">if set to <c>true</c> the current access will be removed.</param>
        /// <returns></returns>
        public static Status RemoveOwnerForRemoteEntity(Entity entity, string currentUserName, bool removeCurrentAccess)
        {
            // Ok is returned unchanged unless the infrastructure is local, a user name is given
            // and the current owner's name matches it case-insensitively.
            var status = Status.Ok;
            var owner = entity.Owner;

            if (!MultiEntitiesContextExtensions.GetIsRemoteInfra(entity.Context).GetValueOrDefault() && !String.IsNullOrWhiteSpace(currentUserName) &&
                (owner != null && owner.UserName.Equals(currentUserName, StringComparison.OrdinalIgnoreCase)))
            {
                if (removeCurrentAccess)
                {
                    // Access is revoked first when requested. If revoking fails, Owner is not
                    // cleared.
                    status = RevokeAccess(entity, entity.Owner);
                }

                if (status == Status.Ok)
                {
                    entity.Owner = null;
                    status = entity.Save();
                }
            }

            // This branch only runs when Save failed after Owner was cleared. The saved owner is
            // restored and saved again, and the result of that second save is ignored.
            if (status != Status.Ok && entity.Owner == null)
            {
                entity.Owner = owner;
                entity.Save();
            }
            return status;
        }
        
        /// <summary>
        /// Crée le jurisZone du dossier principal passé en paramètre
        /// </summary>
        /// <param name="entityContext"></param>
        /// <param name="multiDBcontext"></param>
        /// <param name="mainEntity"></param>
        /// <returns></returns>
        private static Context CreateJurisZoneEntity(Context entityContext, Context multiDBcontext, Entity mainEntity)
        {
            // Stays null on every failure path, so callers see null whenever any provisioning step
            // fails.
            Context result = null;

			using (MethodLogger log = LoggerHelper.CreateMethodLogger(Log, "CreateJurisZoneContext"))
            {
                MultiEntitiesConfig multiDbConfig = MultiEntitiesContextExtensions.GetMultiEntitiesConfig(entityContext);

                //on crée en premier la base de donnée de l'entité qui va etre créée. 
                int jurisZoneHostId = multiDbConfig.JurisZoneHostId;
                // A configured host id of zero or less means none is set. For example,
                // JurisZoneHostId 0 with main HostId 4 places the new database on host 4.
                if (jurisZoneHostId <= 0) jurisZoneHostId = mainEntity.HostId;
                
                string templatePath = multiDbConfig.JurisZoneTemplate;
                // The configured template path falls back to a default file name when empty.
                if (string.IsNullOrEmpty(templatePath))
                {
                    templatePath = @"juriszone_template.backup";
                }
                // A value without a backslash is treated as a bare file name under
                // TemplateBackupDir, e.g. "jz.backup" becomes Path.Combine(TemplateBackupDir,
                // "jz.backup"). A value containing one is used as given.
                if (!templatePath.Contains(@"\"))
                {
                    templatePath = Path.Combine(multiDbConfig.TemplateBackupDir, templatePath);
                }
                // The template is checked before any record or database exists, so a missing file
                // aborts with no side effects.
                if (!File.Exists(templatePath))
                {
                    log.Error("Could not find JurisZone Template");
                    return null;
                }


                // The configured parent key wins, then the main entity's parent. It can stay
                // empty, and SetupParent is then skipped.
                string parentKey = multiDbConfig.JurisZoneParentKey;
                if (string.IsNullOrEmpty(parentKey))
                    if (mainEntity.Parent != null)
                        parentKey = mainEntity.Parent.Key;


                // Create entity
                Entity entity = null;

                var status = Status.Ok;


                // On remote infrastructure the hub initializes the entity and the local record is
                // built from its answer. Locally a new record is built directly with the suffixed
                // key.
                if (MultiEntitiesContextExtensions.GetIsRemoteInfra(multiDBcontext).GetValueOrDefault())
                {
                    using (var hubClient = GetHubWebClient(multiDBcontext, null))
                    {
                        // A hub client that cannot be created aborts before anything is
                        // registered.
                        if (hubClient == null)
                        {
                            Log.Error("Unable to intialize the new entity on the hub.");
                            return null;
                        }

                        // InitializeJZForEntityId ties the hub-side entity to the main entity. The
                        // owner name is sent here because the local owner setup further down runs
                        // only off remote infrastructure.
                        var newJurisZoneEntity = ATEntityForServices.InitializeNewEntity(
                            hubClient,
                            new InitializeEntityForm
                            {
                                AppEnvKey = mainEntity.AppEnvRef.AppEnvKey,
                                EditionId = mainEntity.EditionId,
                                HostId = jurisZoneHostId,
                                Name = mainEntity.Name + "-JurisZone",
                                Owner = multiDbConfig.JurisZoneOwnerUserName,
                                InitializeJZForEntityId = mainEntity.Id,
                                ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey()
                            });

                        if (newJurisZoneEntity == null)
                        {
                            Log.Error("Unable to intialize the new entity on the hub.");
                            return null;
                        }

                        entity = MultiEntities.utils.InfraSynchHelper.CreateEntity(newJurisZoneEntity, multiDBcontext);
                        // AsUser is copied from the main entity in both branches.
                        entity.AsUser = mainEntity.AsUser;
                    }
                }
                else
                {
                    entity = new Entity(multiDBcontext) {
                        Name = mainEntity.Name+"-JurisZone",
                        HostId = jurisZoneHostId,
                        AppEnvId = mainEntity.AppEnvId,
                        EditionId = mainEntity.EditionId,
                        Key = GetJurisZoneEntityKey(mainEntity.Key),
                        AsUser = mainEntity.AsUser
                    };
                }

                // A failed Register stops the creation. The database
                // name and connection info have to be set before the DB user and database can be
                // created on the host.
                status = entity.Register();
                // A failed Register returns null before any database object is created on the
                // host.
                if (status != Status.Ok)
                {
                    log.Error("Unable to register entity.");
                    return null;
                }
                //on crée les informations de connexion et on les affecte à l'enité.
                entity.SetDatabaseName();
                // The database name and credentials are set on the record here, because
                // CreateDbUser and CreateDatabase below read them from the entity.
                SetNewDBinfo(entity);

                //on crée la base de données
                Context contextForHost = BTHost.CreateContext(entity.HostId, "postgres");

                // contextForHost targets the host's "postgres" database and is used for
                // administrative work only: the user, the database and the restore.
                if (!CreateDbUser(entity, contextForHost))
                {
                    log.Error("Unable to create DB user.");
                    return null;
                }

                if (!CreateDatabase(entity.DatabaseName, "", contextForHost))
                {
                    log.Error("Unable to create DB.");
                    return null;
                }

                // Initialized marks that the empty database now exists. The host's entity count is
                // raised only when this save succeeds.
                entity.EntityState = EntityState.Initialized;
                status = entity.Save();

                if (status == Status.Ok)
                {
                    entity.Host.NumEntities++;
                    entity.Host.Save();
                    // The host record is synchronized to the other infrastructure after its count
                    // changes.
                    MultiEntities.utils.InfraSynchHelper.Synchronize(entity.Host, true, null);
                }

                // The template backup fills the new database, and every later step works on that
                // restored content.
                if (!Restore(templatePath, entity.DatabaseName, contextForHost))
                {
                    log.Error("Unable to restore backup.");
                    return null;
                }


                // This context points at the new database and is the one later steps write into.
                // It is also what the method returns.
                result = CreateContext(entity);

                if (!MultiEntitiesContextExtensions.GetIsRemoteInfra(multiDBcontext).GetValueOrDefault())
                {
                    // A configured owner user name is looked up in the configuration store.
                    // Otherwise the main entity's owner is reused, and when neither exists no
                    // owner is set up.
                    UserLogin jzOwner = !string.IsNullOrWhiteSpace(multiDbConfig.JurisZoneOwnerUserName)
                        ? BTUserLogin.FindByUserName(multiDbConfig.JurisZoneOwnerUserName, false, multiDBcontext)
                        : mainEntity.Owner;

                    if (jzOwner != null)
                    {
                        status = SetupOwner(entity, jzOwner, multiDBcontext, result);
                        if (status != Status.Ok)
                        {
                            log.Error("Unable to setup owner.");
                            return null;
                        }
                    }
                }

                string jaltetroRootPath = multiDbConfig.JurisZoneJaltetroRootPath;
                // The JALTETRO path is set from the configured root path.
                status = SetupJaltetroPath(entity, multiDBcontext, result, jaltetroRootPath);
                if (status != Status.Ok)
                {
                    log.Error("Unable to set JALTETRO path.");
                    return null;
                }

                // CopyJcSrv works on the new database through result.
                status = CopyJcSrv(result);
                if (status != Status.Ok)
                {
                    log.Error("Unable to copy _JcSrv.");
                    return null;
                }

                //on pousse le paramétrage des sites
                if (!string.IsNullOrEmpty(parentKey))
                {
                    status = SetupParent(entity, parentKey, multiDBcontext);
                    if (status != Status.Ok)
                    {
                        log.Error("Unable to setup parent key {0}", parentKey);
                        return null;
                    }
                }

                // Dependent URLs are set up last among the database-side steps, after the parent
                // configuration.
                status = SetupDependentUrls(entity, result);
                if (status != Status.Ok)
                {
                    log.Error("Unable to setup dependent Urls");
                    return null;
                }
                // The configured licence id is only temporary. Zero means unset and falls back to
                // the main entity's id, and this value serves only to read licData below.
                entity.LicenceExternalId = multiDbConfig.JurisZoneLicenceExternalId;

                if (entity.LicenceExternalId == 0)
                {
                    // Use template entity external id for testing purpose
                    entity.LicenceExternalId = mainEntity.LicenceExternalId;
                }

                var licData = GetLicensingData(entity, false);
                // The JurisZone licence data is adjusted from the main entity's data before it is
                // pushed to the new account.
                SetGedSize(mainEntity, licData);
                LicensingMngtSvcHelper fac = new LicensingMngtSvcHelper(multiDBcontext);
                // A new licence account is created, and its ExternalId replaces the temporary id
                // on the entity.
                DCAuthentification authentification = fac.AddAccount(null);
                if (authentification == null)
                {
                    log.Error("Unable to create licence account.");
                    return null;
                }

                entity.LicenceExternalId = authentification.ExternalId;
                //on pousse les données de licence depuis l'entité en cours
                status = SynchLicensingData(entity, licData, true);
                if (status != Status.Ok)
                {
                    log.Error("Unable to synchronize licence data.");
                    return null;
                }

                // Affect required data
                entity.EntityState = EntityState.Assigned;
                // The final state (Assigned, active, JurisZone type, the main entity's current
                // version) is written in the single save below.
                entity.IsActive = true;
                entity.EntityType = EntityType.JurisZone;
                entity.CurrentVersion = mainEntity.CurrentVersion;

                status = entity.Save();

                if (status != Status.Ok)
                {
                    log.Error("Unable to save entity.");
                    return null;
                }

                // The finished record is synchronized to the other infrastructure only after the
                // final save succeeds.
                status = MultiEntities.utils.InfraSynchHelper.Synchronize(entity, true);
                if (status != Status.Ok)
                {
                    log.Error("An error occured while synchronizing entity to other infra.");
                    return null;
                }

                // The licence account's login and password are stored in the new database through
                // result.
                status = SetupLicConnectionInfo(authentification.LoginName, authentification.Password, result, multiDBcontext);
                if (status != Status.Ok)
                {
                    log.Error("Unable to set licence connection info.");
                    return null;
                }

                // The master info bureaus of the main and new databases are both loaded so the new
                // one can be named after the main one.
                InfoBureau parentInfoBureau = BTInfoBureau.GetMasterInfoBureau(entityContext);
                MoralActor parentMoralActor = parentInfoBureau.ActorRef as MoralActor;

                InfoBureau childInfoBureau = BTInfoBureau.GetMasterInfoBureau(result);
                MoralActor childMoralActor = childInfoBureau.ActorRef as MoralActor;

                // For example, a main actor named "Firm X" gives "Firm X - JurisZone". The English
                // name gets the same suffix.
                childMoralActor.Name = parentMoralActor.Name + " - JurisZone";
                childMoralActor.NameEn = parentMoralActor.NameEn + " - JurisZone";
                status = childMoralActor.Save();

                if (status != Status.Ok)
                {
                    log.Error("Unable to set licence connection info.");
                    return null;
                }
            }

            // Reaching here means every step succeeded. The returned context already has all setup
            // applied.
            return result;
        }

        private static void SetGedSize(Entity mainEntity, DCLicensingData licData)
        {
            // Only the first package of each licence data set is read. For example, main
            // GEDMAXSIZESHARE 500 sets the JurisZone GEDMAXSIZE to 500, updating the item or
            // adding it to the first package.
            var mainData = GetLicensingData(mainEntity, false);
            var mainGedMaxSize = mainData.Packages.FirstOrDefault()?.Data.FirstOrDefault(x => x.Code == "GEDMAXSIZESHARE");
            if (mainGedMaxSize != null)
            {
                var gedmaxsize = licData.Packages.FirstOrDefault()?.Data.FirstOrDefault(x => x.Code == "GEDMAXSIZE");
                if (gedmaxsize != null)
                    gedmaxsize.Count = mainGedMaxSize.Count;
                else
                {
                    //Normally should never be null but safety
                    licData.Packages
                        .FirstOrDefault()
                        ?.Data.Add(new DCLicensingItem {Code = "GEDMAXSIZE", Count = mainGedMaxSize.Count});
                }
            }

            //JuriZone has always 0 Mo for shared space
            var gedmaxsizeshare = licData.Packages.FirstOrDefault()?.Data.FirstOrDefault(x => x.Code == "GEDMAXSIZESHARE");
            // Whatever was copied above, the JurisZone's GEDMAXSIZESHARE is forced to 0. When the
            // first package lacks that item, nothing changes.
            if (gedmaxsizeshare != null)
            {
                gedmaxsizeshare.Count = 0;
            }
        }

        /// <summary>
        /// Récupère l'entité jurisZone correspondant a l'entité passée en parametre
        /// </summary>
		/// <param name="mainEntityKey"></param>
        /// <param name="multiDBcontext"></param>
        /// <returns></returns>
        public static  Entity GetJurisZoneEntity(string mainEntityKey, Context multiDBcontext)
		{
            // Returns null when no companion record exists. GetJurisZoneContext relies on that
            // null to trigger creation.
            return GetEntity(GetJurisZoneEntityKey(mainEntityKey), multiDBcontext);
        }

        public static string GetJurisZoneEntityKey(string mainEntityKey)
		{ 
            // Example: "ACME" becomes "ACME_jz". GetMainEntityFromJurisZone reverses this by
            // dropping the last three characters.
            return mainEntityKey + "_jz";
		}

        #endregion

        #region Clone

        /// <summary>
        /// Gets the entity next scheduled update.
        /// </summary>
        /// <param name="entityKey">The entity key.</param>
        /// <param name="context">The context.</param>
        /// <returns></returns>
        public static DateRange GetEntityNextScheduledUpdate(string entityKey, Context context)
        {
            // Get entity
            Entity entity = GetEntity(entityKey, context);
            // An unknown key gives null, the same result as when no update is pending.
            if (entity == null)
                return null;

            // Get ready in the current infrastructure ?
            DateRange result = null;
            // When the entity belongs to the current infrastructure the window is computed from
            // local records. Otherwise the entity's own infrastructure is asked through its API.
            if (entity.AppEnvRef.InfraRef.Key.Equals(MultiEntitiesContextExtensions.GetMultiEntitiesConfig(context).CurrentInfraKey, StringComparison.OrdinalIgnoreCase))
            {
                ScheduledUpdateCollection updates = new ScheduledUpdateCollection(context);
                Criteria filter = new Criteria();
                // Only updates in the Scheduled, JobAdded or Updating states for this key are
                // considered. They are sorted by Id, and the first one is used.
                filter.Add(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.UpdateState, new int[] { (int)UpdateStates.Scheduled, (int)UpdateStates.JobAdded, (int)UpdateStates.Updating }, Criterion.Operators.In));
                filter.Add(new Criterion(MultiEntitiesEnum.ScheduledUpdate, ScheduledUpdateAttributes.EntityKey, entityKey));
                updates.SortDescriptor.Add(MultiEntitiesEnum.ScheduledUpdate, StandardAttributes.Id);
                Status stat = updates.Load(filter, 0, 0);
                // The load status is not checked; an empty result means no pending update and
                // gives null.
                if (updates.Count == 0)
                {
                    return null;
                }

                ScheduledUpdate update = updates.First();
                // DateTime.Today is local midnight converted to UTC, and the window starts
                // StartHourUpdateWindow later and lasts UpdateWindowLength.
                DateTime todayUTC = DateTime.Today.ToUniversalTime();

                DateRange range = new DateRange(todayUTC + update.StartHourUpdateWindow, todayUTC + update.StartHourUpdateWindow + update.UpdateWindowLength);

                // If now is outside today's window, yesterday's window is tried, which catches
                // windows crossing midnight. For example, start 22:00 and length 4h at 01:00
                // returns yesterday 22:00 to today 02:00. Otherwise today's window is returned
                // even if it has passed.
                if (!range.Include(DateTime.UtcNow, true, true))
                {
                    DateRange rangeLastDay = new DateRange(todayUTC.AddDays(-1) + update.StartHourUpdateWindow, todayUTC.AddDays(-1) + update.StartHourUpdateWindow + update.UpdateWindowLength);
                    if (rangeLastDay.Include(DateTime.UtcNow, true, true))
                    {
                        return rangeLastDay;
                    }
                }

                result = range;
            }
            else
            {
                // A null API client for the remote infrastructure gives null.
                WebAPIClient client = BTInfra.GetApiWebClient(entity.AppEnvRef.InfraRef);
                if (client == null)
                    return null;
                result = ATEntityForServices.GetEntityNextScheduledUpdate(client, entityKey);
            }

            return result;
        }

        public static bool ScheduleClone(Entity entity, CloneEntityJobParams jobParameters)
        {
            // A null entity returns false without throwing.
            if (!Preconditions.Create().Requires(entity != null, "entity is not defined!").CheckNoThrowException())
            {
                return false;
            }

            using (LoggerHelper.CreateMethodLogger(Log, "ScheduleDelete"))
            {
                // The clone job is scheduled inside a transaction on the entity's storage, and
                // true means the transaction ended with Ok.
                Status ok = entity.Context.Storage.Transaction(() =>
                {
                    return BTJobDef.ScheduleEntityCloneJob(entity, jobParameters);
                });
                return ok == Status.Ok;
            }
        }

        #endregion

        #region Update

        public static Context CreateContextForPermissions(string userName, string entityKey, Context multiDBContext)
        {
            // Check throws when any requirement fails, unlike the no-throw check in ScheduleClone.
            Preconditions.Create().Requires(multiDBContext != null, "multiDBcontext is not defined!")
                .Requires(!string.IsNullOrWhiteSpace(entityKey), "entityName is not defined!")
                .Requires(!string.IsNullOrWhiteSpace(userName), "userName is not defined!")
                .Check();

            Entity entity = Get(entityKey, multiDBContext, true);
            // The context is built with an AuthenticationDb factory, and the named user's id and
            // code become the current login.
            var context = CreateContext(entity, null, false, (x) => new AuthenticationDb(x, true));
            var user = BTAccount.Get(userName, context);
            context.CurrentLoginId = user.Id;
            context.CurrentUserCode = user.UserCode;

            Tuple<bool, string> userValidationInfo = user.IsUserValidInOtherSystem();
            // A user rejected by the other system raises ExternalServiceException carrying that
            // system's message.
            if (!userValidationInfo.Item1)
            {
                throw new ExternalServiceException(userValidationInfo.Item2);
            }
            
            // Profile ids are limited to roles of the RestrictedUsers system.
            context.CurrentProfileIds = BTRole.GetRoleIdsFromUserId(user.Id, RoleSystemId.RestrictedUsers, context);

            return context;
        }

        /// <summary>
        /// Change the entity key of a database.
        /// </summary>
        /// <param name="currentEntityKey"></param>
        /// <param name="newEntityKey"></param>
        /// <param name="context"></param>
        /// <returns>
        /// Status of the operation
        /// </returns>
        public static bool ChangeEntityKey(string currentEntityKey, string newEntityKey, Context context)
        {
            // Any exception in the steps below is logged and gives false.
            var success = false;
            try
            {
                Entity entity = Get(currentEntityKey, context, false);

                // The old name, user and password are kept before being overwritten, because the
                // rename and the user deletion need them.
                var currentDBName = entity.DatabaseName;
                var currentDBUserName = entity.DbUserName;
                var currentDBPassword = entity.DbUserPassword;

                entity.Key = newEntityKey;
                // For example, new key "NewKey" gives database and user "newkey_1", with a
                // password derived by encrypting that user name.
                entity.DatabaseName = newEntityKey.ToLower() + "_1";
                entity.DbUserName = entity.DatabaseName;
                entity.DbUserPassword = OBVATO.Utilities.Singleton<PasswordEncryptor>.Instance.EncryptPassword(entity.DbUserName).ToSecureString();


                Context adminContext = BTHost.CreateContext(entity.HostId, "postgres");

                // Je passe par une transaction pour qu'en cas d'erreur on fasse un rollback et que la base garde bien la connexion à la database
                var status = adminContext.Storage.Transaction(() =>
                {
                    Status result = Status.Ok;

                    // A name collision is checked both among entity records and on the host, and
                    // either one gives AlreadyExists.
                    if (AlreadyExists(entity.DatabaseName, EntityAttributes.DatabaseName, context))
                    {
                        return Status.AlreadyExists;
                    }
                    else if (adminContext.Storage.IsDatabaseExist(entity.DatabaseName))
                    {
                        return Status.AlreadyExists;
                    }

                    // The new database user is created before the rename and the old user is
                    // dropped after it.
                    if (!CreateDbUser(entity, adminContext))
                    {
                        return Status.ConfError;
                    }

                    result = adminContext.Storage.RenameDatabase(currentDBName, entity.DatabaseName, 1);

                    if (result != Status.Ok)
                    {
                        return Status.ConfError;
                    }

                    // Delete current db user after database rename
                    DeleteDBUser(currentDBUserName, currentDBPassword, adminContext);

                    // The record is saved last, so the new key is written only after the database
                    // rename has succeeded.
                    result = entity.Save(); // Update entity key

                    return result;
                });

                // On a failed transaction the document folder is left as it was.
                if (status != Status.Ok)
                {
                    return false;
                }

                // The context opens the renamed database and reads the document path stored in its
                // core module.
                var entityCtx = CreateContext(entity, null, false, ((x) => new AuthenticationDb(x, true)));
                var conformityModule = CoreModule.GetCoreModule(entityCtx);
                var documentPath = conformityModule.GetJCDocumentPath();

                // The new folder is a sibling named after the new key. For example,
                // "D:\docs\OldKey" becomes "D:\docs\NewKey". The stored path is changed before the
                // folder is moved.
                var newDocumentPath = Path.Combine(System.IO.Path.GetDirectoryName(documentPath), entity.Key);
                conformityModule.SetJCDocumentPath(newDocumentPath);


                try 
                {
                    // A failed move is only logged, and the method still returns true.
                    System.IO.Directory.Move(documentPath, newDocumentPath);
                }
                catch (Exception e) {
                    Log.Error("Unbale to move " + documentPath + " to " + newDocumentPath + ". Please move it manually!");
                }

                success = true;

            }

            catch (Exception e)
            {
                Log.Error(e);
            }

            return success;
        }
        #endregion
        #endregion
    }
}
