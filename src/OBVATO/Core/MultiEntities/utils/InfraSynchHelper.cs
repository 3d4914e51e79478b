/*
 * Pushes creations, updates and deletions of entities, app environments, infras, editions, hosts
 * and entity templates from one infrastructure to the synchronize APIs of the other
 * infrastructures, and maps these objects to and from their transfer models. Each push gets the
 * target infras from the object's context, opens one WebAPIClient per target, and sends a form
 * that the matching Fill method fills, with a service API key added. It keeps the last failing
 * status. When any target fails, a JobDef of type InfraSynchJob is saved with the class id, object
 * id, a delete flag and an attempt counter, and from the second attempt on the job starts after a
 * fixed delay. The Synchronize overloads that take a model apply incoming data to a local object,
 * and some keep local values where the model sends blanks. Owner operations go to the hub API
 * instead, and the only stored state is a lazily created logger.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.WebApi.Client;
using System;
using OBVATO.Core.MultiEntities.MetaData;
using OBVATO.Core.MultiEntities.BusinessTools;
using System.Linq;
using Newtonsoft.Json;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;

namespace OBVATO.Core.MultiEntities.utils
{

    /// <summary>
    /// Every member is static and the class keeps no state between calls. Each push opens its own
    /// clients and builds its own forms, and the logger field is the only stored value.
    /// </summary>
    public static class InfraSynchHelper
    {
        /// <summary>
        /// Backing field for the Log property, which fills it on first access and reuses the same
        /// logger afterwards.
        /// </summary>
        private static Logger m_logger;

        /// <summary>
        ///  Synchronize the entity on all infra except the current one
        /// </summary>
        public static Status Synchronize(Entity entity, bool addSynchJobOnFailed = true, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Targets are looked up from the entity's context on every call rather than cached in
            // this class.
            var infras = BTInfra.GetOtherInfras(entity.Context);
            
            // A null list means there are no targets and counts as success: no call is made and no
            // retry job is queued. An empty array gives the same result through a loop that never
            // runs.
            if(infras == null)
            {
                return Status.OK;
            }

            // Aggregated result. It starts as OK and each failing target overwrites it, so the
            // method returns the status of the last infra that failed. Example: targets A, B, C
            // returning Error1, OK, Error2 give Error2, and A's failure shows only in the log.
            Status status = Status.OK;

            foreach(var infra in infras)
            {
                // A new client for each target, disposed at the end of the iteration even if the
                // call throws. A using over a null reference is legal in C# and simply skips
                // disposal.
                using(var webApiClient = GetSynchroWebClient(infra))
                {
                    // GetSynchroWebClient returns null for an infra with no SynchronizeApi. Such a
                    // target is skipped silently and does not turn the status into a failure.
                    if (webApiClient != null)
                    {
                        // The form is rebuilt for every target from the entity's current values,
                        // with a fresh service API key from ApiKeyHelpers each time.
                        var localStatus = ATEntityForServices.SynchronizeEntity(webApiClient, CreateSynchEntityForm(entity));

                        // A failing target does not stop the loop, so the remaining infras are
                        // still tried. An exception escaping the call would leave the method
                        // before the retry job is queued.
                        if(localStatus != Status.OK)
                        {
                            Log.Error("Unable to synchronize " + entity.Key + " on " + infra.SynchronizeApi);
                            status = localStatus;
                        }
                    }
                }
            }

            // One retry job covers all the failed targets of this call, and it is queued only when
            // the caller allows it. Passing the infraSynchJobParams of an earlier attempt makes
            // AddInfraSynchJob increment that counter instead of starting a new one at 1.
            if(status != Status.OK && addSynchJobOnFailed)
            {
                AddInfraSynchJob(entity.ClassId, entity.Id, entity.Context, false, infraSynchJobParams);
            }

            return status;
        }

        /// <summary>
        ///  Delete the entity on all infra except the current one
        /// </summary>
        public static Status Delete(Entity entity)
        {
            // Passes only the id and the context, so no earlier job params are carried and a
            // failure always queues a job with an attempt count of 1.
            return DeleteEntity(entity.Id, entity.Context);
        }

        /// <summary>
        ///  Delete the entity on all infra except the current one
        /// </summary>
        public static Status DeleteEntity(int id, Context context, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Same target lookup as Synchronize(Entity), but from an explicit context, because
            // only the id of the removed entity is at hand.
            var infras = BTInfra.GetOtherInfras(context);

            if (infras == null)
            {
                return Status.OK;
            }

            Status status = Status.OK;

            foreach (var infra in infras)
            {
                using (var webApiClient = GetSynchroWebClient(infra))
                {
                    if (webApiClient != null)
                    {
                        // Only the id and the service API key are sent. No other data about the
                        // entity goes to the targets.
                        var deleteForm = new DeleteForm { Id = id, ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey() };
                        
                        var localStatus = ATEntityForServices.DeleteEntity(webApiClient, deleteForm);

                        if (localStatus != Status.OK)
                        {
                            Log.Error($"Unable to delete entity id {id} on {infra.SynchronizeApi}");
                            status = localStatus;
                        }
                    }
                }
            }

            // Unlike the synchronize path there is no opt-out flag: any failed delete queues a job
            // with isDeleted true. The class id comes from typeof(Entity) because there is no
            // instance to read ClassId from.
            if (status != Status.OK)
            {
                AddInfraSynchJob(ClassIds.Get(typeof(Entity)), id, context, true, infraSynchJobParams);
            }

            return status;
        }


        /// <summary>
        ///  Synchronize the app env on all infra except the current one
        /// </summary>
        public static Status Synchronize(AppEnvironment appEnvironment, bool addSynchJobOnFailed = true, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Same push pattern as Synchronize(Entity), driven by the app environment's context. A
            // failure is logged with the AppEnvKey.
            var infras = BTInfra.GetOtherInfras(appEnvironment.Context);

            if (infras == null)
            {
                return Status.OK;
            }

            Status status = Status.OK;

            foreach (var infra in infras)
            {
                using (var webApiClient = GetSynchroWebClient(infra))
                {
                    if (webApiClient != null)
                    {
                        // CreateSynchAppEnvForm goes through FillAppEnvModel, which formats
                        // AppVersion and reads the name value stored under "fr".
                        var localStatus = ATAppEnvForServices.SynchronizeAppEnv(webApiClient, CreateSynchAppEnvForm(appEnvironment));

                        if (localStatus != Status.OK)
                        {
                            Log.Error("Unable to synchronize " + appEnvironment.AppEnvKey + " on " + infra.SynchronizeApi);
                            status = localStatus;
                        }
                    }
                }
            }

            // As for entities, one job per call, queued only when addSynchJobOnFailed is true,
            // with the app environment's own ClassId.
            if (status != Status.OK && addSynchJobOnFailed)
            {
                AddInfraSynchJob(appEnvironment.ClassId, appEnvironment.Id, appEnvironment.Context, false, infraSynchJobParams);
            }

            return status;
        }

        /// <summary>
        ///  Delete the appEnv on all infra except the current one
        /// </summary>
        public static Status Delete(AppEnvironment appEnvironment)
        {
            // Wrapper with no job params, so a failure queues a first attempt.
            return DeleteAppEnvironment(appEnvironment.Id, appEnvironment.Context);
        }

        /// <summary>
        ///  Delete the app environment on all infra except the current one
        /// </summary>
        public static Status DeleteAppEnvironment(int id, Context context, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Same delete pattern as DeleteEntity, sending the id to ATAppEnvForServices.Delete on
            // each target that has a synchronize address.
            var infras = BTInfra.GetOtherInfras(context);

            if (infras == null)
            {
                return Status.OK;
            }

            Status status = Status.OK;

            foreach (var infra in infras)
            {
                using (var webApiClient = GetSynchroWebClient(infra))
                {
                    if (webApiClient != null)
                    {
                        var deleteForm = new DeleteForm { Id = id, ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey() };

                        var localStatus = ATAppEnvForServices.Delete(webApiClient, deleteForm);

                        if (localStatus != Status.OK)
                        {
                            Log.Error($"Unable to delete app envionment {id} on {infra.SynchronizeApi}");
                            status = localStatus;
                        }
                    }
                }
            }

            if (status != Status.OK)
            {
                // Any failure queues a delete job whose class id comes from
                // typeof(AppEnvironment).
                AddInfraSynchJob(ClassIds.Get(typeof(AppEnvironment)), id, context, true, infraSynchJobParams);
            }

            return status;
        }

        /// <summary>
        ///  Synchronize the infra on all infra except the current one
        /// </summary>
        public static Status Synchronize(Infra infra, bool addSynchJobOnFailed = true, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Here curInfra is the target being called and infra is the record being sent. Its
            // context selects the targets.
            var infras = BTInfra.GetOtherInfras(infra.Context);

            if (infras == null)
            {
                return Status.OK;
            }

            Status status = Status.OK;

            foreach (var curInfra in infras)
            {
                using (var webApiClient = GetSynchroWebClient(curInfra))
                {
                    if (webApiClient != null)
                    {
                        // The form describes infra, not curInfra, so every target receives the
                        // same record.
                        var localStatus = ATInfraForServices.SynchronizeInfra(webApiClient, CreateSynchInfraForm(infra));

                        if (localStatus != Status.OK)
                        {
                            Log.Error("Unable to synchronize " + infra.Name + " on " + infra.SynchronizeApi);
                            status = localStatus;
                        }
                    }
                }
            }

            if (status != Status.OK && addSynchJobOnFailed)
            {
                // The retry job refers to the pushed infra record by its ClassId and Id.
                AddInfraSynchJob(infra.ClassId, infra.Id, infra.Context, false, infraSynchJobParams);
            }

            return status;
        }


        /// <summary>
        ///  Delete the infra on all infra except the current one
        /// </summary>
        public static Status Delete(Infra infra)
        {
            // Wrapper with no job params, so a failure queues a first attempt.
            return DeleteInfra(infra.Id, infra.Context);
        }

        /// <summary>
        ///  Delete the infra on all infra except the current one
        /// </summary>
        public static Status DeleteInfra(int id, Context context, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Same delete pattern as DeleteEntity, applied to infra records through
            // ATInfraForServices.Delete.
            var infras = BTInfra.GetOtherInfras(context);

            if (infras == null)
            {
                return Status.OK;
            }

            Status status = Status.OK;

            foreach (var infra in infras)
            {
                using (var webApiClient = GetSynchroWebClient(infra))
                {
                    if (webApiClient != null)
                    {
                        var deleteForm = new DeleteForm { Id = id, ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey() };

                        var localStatus = ATInfraForServices.Delete(webApiClient, deleteForm);

                        if (localStatus != Status.OK)
                        {
                            Log.Error($"Unable to delete app envionment {id} on {infra.SynchronizeApi}");
                            status = localStatus;
                        }
                    }
                }
            }

            if (status != Status.OK)
            {
                // Any failure queues a delete job with the class id of typeof(Infra) and the
                // removed id.
                AddInfraSynchJob(ClassIds.Get(typeof(Infra)), id, context, true, infraSynchJobParams);
            }

            return status;
        }

        /// <summary>
        ///  Synchronize the edition on all infra except the current one
        /// </summary>
        public static Status Synchronize(Edition edition, bool addSynchJobOnFailed = true, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Same push pattern as Synchronize(Entity). The edition is identified in the log by
            // its Name.
            var infras = BTInfra.GetOtherInfras(edition.Context);

            if (infras == null)
            {
                return Status.OK;
            }

            Status status = Status.OK;

            foreach (var infra in infras)
            {
                using (var webApiClient = GetSynchroWebClient(infra))
                {
                    if (webApiClient != null)
                    {
                        // The edition form carries only Id, Name, IsActive, LicenceExternalId and
                        // the service API key.
                        var localStatus = ATEditionForServices.SynchronizeEdition(webApiClient, CreateSynchEditionForm(edition));

                        if (localStatus != Status.OK)
                        {
                            Log.Error("Unable to synchronize " + edition.Name + " on " + infra.SynchronizeApi);
                            status = localStatus;
                        }
                    }
                }
            }

            if (status != Status.OK && addSynchJobOnFailed)
            {
                AddInfraSynchJob(edition.ClassId, edition.Id, edition.Context, false, infraSynchJobParams);
            }

            return status;
        }


        /// <summary>
        ///  Delete the edition on all infra except the current one
        /// </summary>
        public static Status Delete(Edition edition)
        {
            // Wrapper with no job params, so a failure queues a first attempt.
            return DeleteEdition(edition.Id, edition.Context);
        }

        /// <summary>
        ///  Delete the edition on all infra except the current one
        /// </summary>
        public static Status DeleteEdition(int id, Context context, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Same delete pattern as DeleteEntity, sending the edition id to
            // ATEditionForServices.Delete on each reachable target.
            var infras = BTInfra.GetOtherInfras(context);

            if (infras == null)
            {
                return Status.OK;
            }

            Status status = Status.OK;

            foreach (var infra in infras)
            {
                using (var webApiClient = GetSynchroWebClient(infra))
                {
                    if (webApiClient != null)
                    {
                        var deleteForm = new DeleteForm { Id = id, ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey() };

                        var localStatus = ATEditionForServices.Delete(webApiClient, deleteForm);

                        if (localStatus != Status.OK)
                        {
                            Log.Error($"Unable to delete edition {id} on {infra.SynchronizeApi}");
                            status = localStatus;
                        }
                    }
                }
            }

            if (status != Status.OK)
            {
                // Any failure queues a delete job with the class id of typeof(Edition).
                AddInfraSynchJob(ClassIds.Get(typeof(Edition)), id, context, true, infraSynchJobParams);
            }

            return status;
        }


        /// <summary>
        ///  Synchronize the host on all infra except the current one
        /// </summary>
        public static Status Synchronize(Host host, bool addSynchJobOnFailed = true, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Same push pattern as Synchronize(Entity). The host is identified in the log by its
            // Address.
            var infras = BTInfra.GetOtherInfras(host.Context);

            if (infras == null)
            {
                return Status.OK;
            }

            Status status = Status.OK;

            foreach (var infra in infras)
            {
                using (var webApiClient = GetSynchroWebClient(infra))
                {
                    if (webApiClient != null)
                    {
                        // The host form includes the database user and the password in its
                        // encrypted form, as FillHostModel copies them.
                        var localStatus = ATHostForServices.SynchronizeHost(webApiClient, CreateSynchHostForm(host));

                        if (localStatus != Status.OK)
                        {
                            Log.Error("Unable to synchronize " + host.Address + " on " + infra.SynchronizeApi);
                            status = localStatus;
                        }
                    }
                }
            }

            if (status != Status.OK && addSynchJobOnFailed)
            {
                AddInfraSynchJob(host.ClassId, host.Id, host.Context, false, infraSynchJobParams);
            }

            return status;
        }


        /// <summary>
        ///  Delete the host on all infra except the current one
        /// </summary>
        public static Status Delete(Host host)
        {
            // Wrapper with no job params, so a failure queues a first attempt.
            return DeleteHost(host.Id, host.Context);
        }

        /// <summary>
        ///  Delete the host on all infra except the current one
        /// </summary>
        public static Status DeleteHost(int id, Context context, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Same delete pattern as DeleteEntity, sending the host id to ATHostForServices.Delete
            // on each reachable target.
            var infras = BTInfra.GetOtherInfras(context);

            if (infras == null)
            {
                return Status.OK;
            }

            Status status = Status.OK;

            foreach (var infra in infras)
            {
                using (var webApiClient = GetSynchroWebClient(infra))
                {
                    if (webApiClient != null)
                    {
                        var deleteForm = new DeleteForm { Id = id, ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey() };

                        var localStatus = ATHostForServices.Delete(webApiClient, deleteForm);

                        if (localStatus != Status.OK)
                        {
                            Log.Error($"Unable to delete host {id} on {infra.SynchronizeApi}");
                            status = localStatus;
                        }
                    }
                }
            }

            if (status != Status.OK)
            {
                // Any failure queues a delete job with the class id of typeof(Host).
                AddInfraSynchJob(ClassIds.Get(typeof(Host)), id, context, true, infraSynchJobParams);
            }

            return status;
        }


        /// <summary>
        ///  Change the owner of an entity to another user
        /// </summary>
        public static Status ChangeOwner(Entity entity, string currentOwnerName, string newOwnerName, string redirectUrl, bool removeCurrentUserAccess)
        {
            // Unlike the push methods, owner operations make one call to the hub API URL from the
            // context's multi-entities config, keyed by the entity Key rather than its Id. The
            // status comes back unchanged and no retry job is queued.
            var webApiClient = new WebAPIClient(entity.Context.GetMultiEntitiesConfig().HubApiURL);
            
            return ATEntityForServices.ChangeOwner(webApiClient, entity.Key, currentOwnerName, newOwnerName, redirectUrl, removeCurrentUserAccess);
        }

        /// <summary>
        ///  Remove the owner of an entity
        /// </summary>
        public static Status RemoveOwner(Entity entity, string currentOwnerName, bool removeCurrentUserAccess)
        {
            // Same single hub call as ChangeOwner, with no retry job on failure.
            var webApiClient = new WebAPIClient(entity.Context.GetMultiEntitiesConfig().HubApiURL);

            return ATEntityForServices.RemoveOwner(webApiClient, entity.Key, currentOwnerName, removeCurrentUserAccess);
        }

        /// <summary>
        ///  Get the user name of the entity owner else returns null
        /// </summary>
        public static string GetOwnerUserName(Entity entity)
        {
            // Reads from the hub only and changes nothing on the entity.
            var webApiClient = new WebAPIClient(entity.Context.GetMultiEntitiesConfig().HubApiURL);

            return ATEntityForServices.GetOwnerUserName(webApiClient, entity.Key);
        }

        /// <summary>
        ///  Create an entity model from an entity
        /// </summary>
        public static EntityModel CreateEntityModel(Entity entity)
        {
            // Uses the same FillEntityModel as the outgoing form, so this model carries the same
            // fields that other infras receive, without the service API key.
            EntityModel entityModel = new EntityModel();

            FillEntityModel(entity, entityModel);

            return entityModel;
        }

        /// <summary>
        ///  Create an entity from an entity model
        /// </summary>
        public static Entity CreateEntity(EntityModel entityModel, Context context)
        {
            // Builds a new Entity in the given context. Unlike Synchronize(EntityModel, Entity),
            // it copies the Id and assigns every field, so blank optional values become null here
            // instead of keeping anything.
            Entity entity = new Entity(context);

            entity.Id = entityModel.Id;
            entity.Key = entityModel.Key;
            entity.Name = entityModel.Name;
            // InternalName goes through Coalesce with Name as the alternative, the same rule
            // FillEntityModel applies when sending.
            entity.InternalName = entityModel.InternalName.Coalesce(entityModel.Name);
            entity.AppEnvId = entityModel.AppEnvId;
            entity.AsUser = entityModel.AsUser;
            // Null or empty version text gives null. Otherwise System.Version parses it: "2.1.0"
            // becomes version 2.1.0, while text that is not a dotted version makes the constructor
            // throw.
            entity.CurrentVersion = !string.IsNullOrEmpty(entityModel.CurrentVersion) ? new Version(entityModel.CurrentVersion) : null;
            entity.DatabaseName = entityModel.DatabaseName;
            entity.DbUserName = entityModel.DbUserName;
            // The model carries the password encrypted. It is decrypted with the shared
            // PasswordEncryptor and kept as a SecureString, and an empty value leaves the password
            // null.
            entity.DbUserPassword = !string.IsNullOrEmpty(entityModel.EncryptedDbUserPassword) ? Singleton<PasswordEncryptor>.Instance.DecryptPassword(entityModel.EncryptedDbUserPassword).ToSecureString() : null;
            entity.EditionId = entityModel.EditionId;
            // The integer casts to the enums are not range-checked, so a number with no matching
            // member is stored as it is.
            entity.EntityState = (EntityState)entityModel.EntityState;
            entity.EntityType = (EntityType)entityModel.EntityType;
            entity.FixedVersion = !string.IsNullOrEmpty(entityModel.FixedVersion) ? new Version(entityModel.FixedVersion) : null;
            entity.HostId = entityModel.HostId;
            entity.IsActive = entityModel.IsActive;
            entity.IsManagingEntity = entityModel.IsManagingEntity;
            entity.LicenceExternalId = entityModel.LicenceExternalId;
            entity.ParentId = entityModel.ParentId;
            entity.StartHourUpdateWindow = entityModel.StartHourUpdateWindow;
            entity.UpdateWindowLength = entityModel.UpdateWindowLength;
            entity.PartnerEntityId = entityModel.PartnerEntityId;
            entity.IsMFA = entityModel.IsMFA;
            entity.IsPublic = entityModel.IsPublic;
            entity.ForceUpdate = entityModel.ForceUpdate;
            entity.Start = entityModel.Start;
            entity.End = entityModel.End;
            entity.EntityTemplateId = entityModel.EntityTemplateId;

            return entity;
        }

        /// <summary>
        ///  Synchronize an entity from an entity model
        /// </summary>
        public static void Synchronize(EntityModel entityModel, Entity entity)
        {
            // Applies an incoming model to an existing entity. Id is not assigned, so the caller
            // has to pass the entity that matches the model.
            entity.Key = entityModel.Key;
            entity.Name = entityModel.Name;
            entity.InternalName = entityModel.InternalName.Coalesce(entityModel.Name);
            entity.AppEnvId = entityModel.AppEnvId;
            // The fields guarded by IsNullOrWhiteSpace here are CurrentVersion, DatabaseName,
            // DbUserName, the password and AsUser. Each keeps its local value when the model sends
            // a blank, so a blank never erases it.
            if (!string.IsNullOrWhiteSpace(entityModel.CurrentVersion))
            {
                entity.CurrentVersion = new Version(entityModel.CurrentVersion);
            }
            if (!string.IsNullOrWhiteSpace(entityModel.DatabaseName))
            {
                entity.DatabaseName = entityModel.DatabaseName;
            }
            if (!string.IsNullOrWhiteSpace(entityModel.DbUserName))
            {
                entity.DbUserName = entityModel.DbUserName;
            }
            if (!string.IsNullOrWhiteSpace(entityModel.EncryptedDbUserPassword))
            {
                // The same decryption as in CreateEntity, reached only for a non-blank encrypted
                // password.
                entity.DbUserPassword = Singleton<PasswordEncryptor>.Instance.DecryptPassword(entityModel.EncryptedDbUserPassword).ToSecureString();
            }
            if (!string.IsNullOrWhiteSpace(entityModel.AsUser))
            {
                entity.AsUser = entityModel.AsUser;
            }
            entity.EditionId = entityModel.EditionId;
            // Enum values arrive as ints from FillEntityModel and are cast back without a range
            // check.
            entity.EntityState = (EntityState)entityModel.EntityState;
            entity.EntityType = (EntityType)entityModel.EntityType;
            // FixedVersion is not guarded: an empty model value sets it to null, so removing a
            // fixed version on the sender carries over.
            entity.FixedVersion = !string.IsNullOrEmpty(entityModel.FixedVersion) ? new Version(entityModel.FixedVersion) : null;
            entity.HostId = entityModel.HostId;
            entity.IsActive = entityModel.IsActive;
            entity.IsManagingEntity = entityModel.IsManagingEntity;
            entity.LicenceExternalId = entityModel.LicenceExternalId;
            entity.ParentId = entityModel.ParentId;
            entity.StartHourUpdateWindow = entityModel.StartHourUpdateWindow;
            entity.UpdateWindowLength = entityModel.UpdateWindowLength;
            entity.PartnerEntityId = entityModel.PartnerEntityId;
            entity.IsMFA = entityModel.IsMFA;
            entity.IsPublic = entityModel.IsPublic;
            entity.ForceUpdate = entityModel.ForceUpdate;
            entity.Start = entityModel.Start;
            entity.End = entityModel.End;
            entity.EntityTemplateId = entityModel.EntityTemplateId;
            // Notes are reconciled by content rather than replaced as a whole. See SynchNotes.
            SynchNotes(entity, entityModel);

            // A null or zero JcClientMatterId means there is no matter. Example: id 0 sets
            // JCMatterInfo to null, while id 42 reuses or creates the info object and overwrites
            // its id, number and description.
            if (entityModel.JcClientMatterId.GetValueOrDefault() != 0)
            {
                if (entity.JCMatterInfo == null)
                {
                    // Created only when absent, so an existing info object is updated in place.
                    entity.JCMatterInfo = new JcClientMatterInfo();
                }
                entity.JCMatterInfo.Id = entityModel.JcClientMatterId.Value;
                entity.JCMatterInfo.Number = entityModel.JcClientMatterNumber;
                entity.JCMatterInfo.Description = entityModel.JcClientMatterDescription;
            }
            else
            {
                entity.JCMatterInfo = null;
            }
        }

        /// <summary>
        ///  Create an app environment model from an app environment
        /// </summary>
        public static AppEnvModel CreateAppEnvModel(AppEnvironment appEnv)
        {
            // Built with FillAppEnvModel, so the name is the value under "fr" and AppVersion is
            // formatted text.
            AppEnvModel appEnvModel = new AppEnvModel();

            FillAppEnvModel(appEnv, appEnvModel);

            return appEnvModel;
        }


        /// <summary>
        ///  Synchronize an app environment from an app env model
        /// </summary>
        public static void Synchronize(AppEnvModel appEnvModel, AppEnvironment appEnv)
        {
            // Most fields are overwritten directly. AppVersion and Name are replaced only when the
            // model value is not blank.
            appEnv.ApiRootUrl = appEnvModel.ApiRootUrl;
            appEnv.AppEnvKey  = appEnvModel.AppEnvKey;
            appEnv.AppRootUrl = appEnvModel.AppRootUrl;
            if (!string.IsNullOrWhiteSpace(appEnvModel.AppVersion))
            {
                appEnv.AppVersion = new Version(appEnvModel.AppVersion);
            }
            appEnv.ConfigRootPath = appEnvModel.ConfigRootPath;
            appEnv.DependentUrls = appEnvModel.DependentUrls;
            appEnv.GedRootPath = appEnvModel.GedRootPath;
            appEnv.InfraId = appEnvModel.InfraId;
            if (!string.IsNullOrWhiteSpace(appEnvModel.Name))
            {
                // The plain name text becomes a localizable string again through
                // LocalizableStringManager with the key "env_app_name", and the model name is
                // passed for both text arguments. The incoming model holds only the single value
                // FillAppEnvModel read from "fr".
                appEnv.Name = Singleton<LocalizableStringManager>.Instance.GetOrCreateLS("env_app_name", appEnvModel.Name, appEnvModel.Name, appEnv.Context);
            }
            // The state arrives as an int and is cast without a range check.
            appEnv.RunningState = (AppEnvState)appEnvModel.RunningState;
            appEnv.SupportScheduledUpdates = appEnvModel.SupportScheduledUpdates;
        }


        /// <summary>
        ///  Create an edition model from an edition
        /// </summary>
        public static EditionModel CreateEditionModel(Edition edition)
        {
            // Same fields as the edition form, without the service API key.
            EditionModel editionModel = new EditionModel();

            FillEditionModel(edition, editionModel);

            return editionModel;
        }



        /// <summary>
        ///  Synchronize an edition from an edition model
        /// </summary>
        public static void Synchronize(EditionModel editionModel, Edition edition)
        {
            // Only Name, IsActive and LicenceExternalId are applied. Id is left unchanged.
            edition.Name = editionModel.Name;
            edition.IsActive = editionModel.IsActive;
            edition.LicenceExternalId = editionModel.LicenceExternalId;
        }


        /// <summary>
        ///  Create a host model from a host
        /// </summary>
        public static HostModel CreateHostModel(Host host)
        {
            // Same fields as the host form, without the service API key.
            HostModel hostModel = new HostModel();

            FillHostModel(host, hostModel);

            return hostModel;
        }


        /// <summary>
        ///  Synchronize a host from an host model
        /// </summary>
        public static void Synchronize(HostModel hostModel, Host host)
        {
            // Address, Port, AsUser, CanAddEntity, InfraId and NumEntities are always overwritten,
            // even with blanks. DbUserName and the password keep their local values when the model
            // sends blanks.
            host.Address = hostModel.Address;
            host.Port = hostModel.Port;
            if (!string.IsNullOrWhiteSpace(hostModel.DbUserName))
            {
                host.DbUserName = hostModel.DbUserName;
            }
            if (!string.IsNullOrWhiteSpace(hostModel.EncryptedDbUserPassword))
            {
                // The password travels encrypted and is decrypted into a SecureString here.
                host.DbUserPassword = Singleton<PasswordEncryptor>.Instance.DecryptPassword(hostModel.EncryptedDbUserPassword).ToSecureString();
            }
            host.AsUser = hostModel.AsUser;
            host.CanAddEntity = hostModel.CanAddEntity;
            host.InfraId = hostModel.InfraId;
            host.NumEntities = hostModel.NumEntities;
        }

        /// <summary>
        ///  Create an infra model from an infra
        /// </summary>
        public static InfraModel CreateInfraModel(Infra infra)
        {
            // Same fields as the infra form, without the service API key.
            InfraModel infraModel = new InfraModel();

            FillInfraModel(infra, infraModel);

            return infraModel;
        }


        /// <summary>
        ///  Synchronize an infra from an infra model
        /// </summary>
        public static void Synchronize(InfraModel infraModel, Infra infra)
        {
            // Id is not assigned. SynchronizeApi is the field GetSynchroWebClient reads, and a
            // blank value makes an infra a target that push loops skip.
            infra.Name = infraModel.Name;
            infra.Key = infraModel.Key;
            infra.IsRemoteInfra = infraModel.IsRemoteInfra;
            infra.SynchronizeApi = infraModel.SynchronizeApi;
        }




        /// <summary>
        ///  Synchronize the entity template on all infra except the current one
        /// </summary>
        public static Status Synchronize(EntityTemplate entityTemplate, bool addSynchJobOnFailed = true, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Same push pattern as Synchronize(Entity), with the targets typed as an Infra array.
            Infra[] infras = BTInfra.GetOtherInfras(entityTemplate.Context);

            if (infras == null)
            {
                return Status.OK;
            }

            Status status = Status.OK;

            foreach (var infra in infras)
            {
                using (var webApiClient = GetSynchroWebClient(infra))
                {
                    if (webApiClient != null)
                    {
                        // The template form is built by CreateSynchEntityTemplateForm, which
                        // copies every template field and adds the service API key.
                        var localStatus = ATEntityTemplateForServices.SynchronizeEntityTemplate(webApiClient, CreateSynchEntityTemplateForm(entityTemplate));

                        if (localStatus != Status.OK)
                        {
                            Log.Error($"Unable to synchronize {entityTemplate.Id} on {infra.SynchronizeApi}");
                            status = localStatus;
                        }
                    }
                }
            }

            if (status != Status.OK && addSynchJobOnFailed)
            {
                // The job refers to the template by its ClassId and Id, so a retry reloads it by
                // identity instead of carrying its values.
                AddInfraSynchJob(entityTemplate.ClassId, entityTemplate.Id, entityTemplate.Context, false, infraSynchJobParams);
            }

            return status;
        }


        /// <summary>
        ///  Synchronize an entity template from an EntityTemplateModel
        /// </summary>
        public static void Synchronize(EntityTemplateModel entityTemplateModel, EntityTemplate entityTemplate)
        {
            // Every transferred field is overwritten, including with blanks. Id is left unchanged.
            entityTemplate.Name = entityTemplateModel.Name;
            entityTemplate.PartnerEntityId = entityTemplateModel.PartnerEntityId;
            entityTemplate.EntityId = entityTemplateModel.EntityId;
            entityTemplate.IsActive = entityTemplateModel.IsActive;
            entityTemplate.ExpirationInDays = entityTemplateModel.ExpirationInDays;
            entityTemplate.IsExpirationSliding = entityTemplateModel.IsExpirationSliding;
            entityTemplate.NotificationReminders = entityTemplateModel.NotificationReminders;
        }

        private static SynchEntityTemplateForm CreateSynchEntityTemplateForm(EntityTemplate entityTemplate)
        {
            // Same shape as the other form builders: the model fields first, then the service API
            // key set on the form.
            SynchEntityTemplateForm synchEntityForm = new SynchEntityTemplateForm();

            FillEntityTemplateModel(entityTemplate, synchEntityForm);

            synchEntityForm.ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey();

            return synchEntityForm;
        }

        /// <summary>
        ///  Get the webApi to call on a synchroninze api
        ///  returns NULL if infra is null
        /// </summary>
        public static WebAPIClient GetSynchroWebClient(Infra infra)
        {
            // An infra with no synchronize address gives null instead of a client. Every push and
            // delete loop checks for that and skips the target.
            if (infra == null || string.IsNullOrEmpty(infra.SynchronizeApi))
            {
                return null;
            }

            // The caller owns the returned client. The push loops dispose it through using.
            return new WebAPIClient(infra.SynchronizeApi);
        }

        /// <summary>
        /// Fill a synch entity template form with an entity template
        /// </summary>
        /// <param name="entityTemplate"></param>
        /// <param name="synchEntityForm"></param>
        private static void FillEntityTemplateModel(EntityTemplate entityTemplate, SynchEntityTemplateForm synchEntityForm)
        {
            // Id is sent so the receiving side can tell which template the values belong to.
            synchEntityForm.Id = entityTemplate.Id;
            synchEntityForm.Name = entityTemplate.Name;
            synchEntityForm.PartnerEntityId = entityTemplate.PartnerEntityId;
            synchEntityForm.EntityId = entityTemplate.EntityId;
            synchEntityForm.IsActive = entityTemplate.IsActive;
            synchEntityForm.ExpirationInDays = entityTemplate.ExpirationInDays;
            synchEntityForm.IsExpirationSliding = entityTemplate.IsExpirationSliding;
            synchEntityForm.NotificationReminders = entityTemplate.NotificationReminders;
        }

        /// <summary>
        ///  Delete the entity template on all infra except the current one
        /// </summary>
        public static Status Delete(EntityTemplate entityTemplate)
        {
            // Wrapper with no job params, so a failure queues a first attempt.
            return DeleteEntityTemplate(entityTemplate.Id, entityTemplate.Context);
        }

        /// <summary>
        ///  Delete the entity template on all infra except the current one
        /// </summary>
        public static Status DeleteEntityTemplate(int id, Context context, InfraSynchJobParams infraSynchJobParams = null)
        {
            // Same delete pattern as DeleteEntity, calling
            // ATEntityTemplateForServices.DeleteEntityTemplate on each reachable target.
            var infras = BTInfra.GetOtherInfras(context);

            if (infras == null)
            {
                return Status.OK;
            }

            Status status = Status.OK;

            foreach (var infra in infras)
            {
                using (var webApiClient = GetSynchroWebClient(infra))
                {
                    if (webApiClient != null)
                    {
                        var deleteForm = new DeleteForm { Id = id, ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey() };

                        var localStatus = ATEntityTemplateForServices.DeleteEntityTemplate(webApiClient, deleteForm);

                        if (localStatus != Status.OK)
                        {
                            Log.Error($"Unable to delete entity id {id} on {infra.SynchronizeApi}");
                            status = localStatus;
                        }
                    }
                }
            }

            if (status != Status.OK)
            {
                // Any failure queues a delete job with the class id of typeof(EntityTemplate).
                AddInfraSynchJob(ClassIds.Get(typeof(EntityTemplate)), id, context, true, infraSynchJobParams);
            }

            return status;
        }



        /// <summary>
        /// Create a synch entity form from an entity
        /// </summary>
        /// <param name="entity"></param>
        private static SynchEntityForm CreateSynchEntityForm(Entity entity)
        {
            // Called once per target inside Synchronize(Entity). A SynchEntityForm is accepted
            // where FillEntityModel takes an EntityModel, so the form carries every model field.
            SynchEntityForm synchEntity = new SynchEntityForm();

            FillEntityModel(entity, synchEntity);

            synchEntity.ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey();

            return synchEntity;
        }

        /// <summary>
        /// Fill an entity model with an entity
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="entityModel"></param>
        private static void FillEntityModel(Entity entity, EntityModel entityModel)
        {
            // Id is sent, and CreateEntity copies it on receipt. Synchronize(EntityModel, Entity)
            // does not.
            entityModel.Id = entity.Id;
            entityModel.Key = entity.Key;
            entityModel.Name = entity.Name;
            // InternalName is sent through Coalesce with Name as the alternative, the same rule
            // CreateEntity applies on receipt.
            entityModel.InternalName = entity.InternalName.Coalesce(entity.Name);
            entityModel.AppEnvId = entity.AppEnvId;
            entityModel.AsUser = entity.AsUser;
            // Versions are sent as text from the ToString(bool) overload, and the receiving side
            // parses them back with System.Version.
            entityModel.CurrentVersion = entity.CurrentVersion != null ? entity.CurrentVersion.ToString(true) : null;
            entityModel.DatabaseName = entity.DatabaseName;
            entityModel.DbUserName = entity.DbUserName;
            // The password is sent in its stored encrypted form. CreateEntity and Synchronize
            // decrypt it with PasswordEncryptor on receipt.
            entityModel.EncryptedDbUserPassword = entity.EncryptedDbUserPassword;
            entityModel.EditionId = entity.EditionId;
            // Enums are sent as ints and cast back on receipt.
            entityModel.EntityState = (int)entity.EntityState;
            entityModel.EntityType = (int)entity.EntityType;
            entityModel.FixedVersion = entity.FixedVersion != null ? entity.FixedVersion.ToString(true) : null;
            entityModel.HostId = entity.HostId;
            entityModel.IsActive = entity.IsActive;
            entityModel.IsManagingEntity = entity.IsManagingEntity;
            entityModel.LicenceExternalId = entity.LicenceExternalId;
            entityModel.ParentId = entity.ParentId;
            entityModel.StartHourUpdateWindow = entity.StartHourUpdateWindow;
            entityModel.UpdateWindowLength = entity.UpdateWindowLength;
            entityModel.ModifiedOn = entity.ModifiedOn.HasValue ? entity.ModifiedOn.Value: (DateTime?)null;
            entityModel.PartnerEntityId = entity.PartnerEntityId;
            entityModel.IsMFA = entity.IsMFA;
            entityModel.IsPublic = entity.IsPublic;
            entityModel.ForceUpdate = entity.ForceUpdate;
            entityModel.Start = entity.Start;
            entityModel.End = entity.End;
            entityModel.EntityTemplateId = entity.EntityTemplateId;

            // Notes are written only when there is at least one. Otherwise the model's Notes is
            // not set here, and SynchNotes treats null or empty as an instruction to remove every
            // local note.
            if (entity.Notes != null && entity.Notes.Any())
            {
                // Each note is sent as value and date only, the two parts ToNoteKey uses to match
                // notes on receipt.
                entityModel.Notes = entity.Notes.Select(x => new NoteModel { Value = x.Value, Date = x.Date }).ToArray();
            }

            // With no matter info, the three matter fields are not set. On a new model the
            // nullable id therefore stays null, which Synchronize(EntityModel, Entity) reads as
            // clearing JCMatterInfo.
            if(entity.JCMatterInfo != null)
            {
                entityModel.JcClientMatterId = entity.JCMatterInfo.Id;
                entityModel.JcClientMatterNumber = entity.JCMatterInfo.Number;
                entityModel.JcClientMatterDescription = entity.JCMatterInfo.Description;
            }
        }

        /// <summary>
        /// Create a synch app env form from an app env
        /// </summary>
        /// <param name="appEnv"></param>
        public static SynchAppEnvForm CreateSynchAppEnvForm(AppEnvironment appEnv)
        {
            SynchAppEnvForm synchAppEnv = new SynchAppEnvForm();

            // Fills the inherited model fields before the service API key is set.
            FillAppEnvModel(appEnv, synchAppEnv);

            synchAppEnv.ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey();

            return synchAppEnv;
        }

        /// <summary>
        /// Fill an app env model with an app env
        /// </summary>
        /// <param name="appEnv"></param>
        /// <param name="appEnvModel"></param>
        private static void FillAppEnvModel(AppEnvironment appEnv, AppEnvModel appEnvModel)
        {
            appEnvModel.Id = appEnv.Id;
            appEnvModel.AppEnvKey = appEnv.AppEnvKey;
            appEnvModel.ApiRootUrl = appEnv.ApiRootUrl;
            appEnvModel.AppRootUrl = appEnv.AppRootUrl;
            // AppVersion is formatted with the ToString(bool) overload. The receiving side parses
            // it back only when it is not blank.
            appEnvModel.AppVersion = appEnv.AppVersion.ToString(true);
            appEnvModel.ConfigRootPath = appEnv.ConfigRootPath;
            appEnvModel.DependentUrls = appEnv.DependentUrls;
            appEnvModel.GedRootPath = appEnv.GedRootPath;
            appEnvModel.InfraId = appEnv.InfraId;
            // Only the value stored under the "fr" key of the localizable name is sent. Values for
            // other keys are not carried.
            appEnvModel.Name = appEnv.Name.Values["fr"];
            // The running state is sent as an int and cast back to AppEnvState on receipt.
            appEnvModel.RunningState = (int)appEnv.RunningState;
            appEnvModel.SupportScheduledUpdates = appEnv.SupportScheduledUpdates;
        }


        /// <summary>
        /// Create a synch edition form from an edition
        /// </summary>
        /// <param name="edition"></param>
        public static SynchEditionForm CreateSynchEditionForm(Edition edition)
        {
            SynchEditionForm synchEdition = new SynchEditionForm();

            // Fills the four edition fields before the service API key is set.
            FillEditionModel(edition, synchEdition);

            synchEdition.ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey();

            return synchEdition;
        }

        /// <summary>
        /// Fill an edition model with an edition
        /// </summary>
        /// <param name="edition"></param>
        /// <param name="editionModel"></param>
        private static void FillEditionModel(Edition edition, EditionModel editionModel)
        {
            // The same four fields that Synchronize(EditionModel, Edition) reads on receipt.
            editionModel.Id = edition.Id;
            editionModel.Name = edition.Name;
            editionModel.IsActive = edition.IsActive;
            editionModel.LicenceExternalId = edition.LicenceExternalId;
        }


        /// <summary>
        /// Create a synch host form from an host
        /// </summary>
        /// <param name="host"></param>
        public static SynchHostForm CreateSynchHostForm(Host host)
        {
            SynchHostForm synchHost = new SynchHostForm();

            // Fills the host fields before the service API key is set.
            FillHostModel(host, synchHost);

            synchHost.ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey();

            return synchHost;
        }

        /// <summary>
        /// Fill an host model with a host
        /// </summary>
        /// <param name="host"></param>
        /// <param name="hostModel"></param>
        private static void FillHostModel(Host host, HostModel hostModel)
        {
            hostModel.Id = host.Id;
            hostModel.Address = host.Address;
            hostModel.Port = host.Port;
            hostModel.DbUserName = host.DbUserName;
            // Sent encrypted. The receiving Synchronize(HostModel, Host) decrypts it only when it
            // is not blank.
            hostModel.EncryptedDbUserPassword = host.EncryptedDbUserPassword;
            hostModel.AsUser = host.AsUser;
            hostModel.CanAddEntity = host.CanAddEntity;
            hostModel.InfraId = host.InfraId;
            hostModel.NumEntities = host.NumEntities;
        }


        /// <summary>
        /// Create a synch infra form from an infra
        /// </summary>
        /// <param name="infra"></param>
        public static SynchInfraForm CreateSynchInfraForm(Infra infra)
        {
            SynchInfraForm synchInfra = new SynchInfraForm();

            // Fills the infra fields before the service API key is set.
            FillInfraModel(infra, synchInfra);

            synchInfra.ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey();

            return synchInfra;
        }

        /// <summary>
        /// Fill an infra model with an infra
        /// </summary>
        /// <param name="infra"></param>
        /// <param name="infraModel"></param>
        private static void FillInfraModel(Infra infra, InfraModel infraModel)
        {
            infraModel.Id = infra.Id;
            infraModel.Name = infra.Name;
            infraModel.Key = infra.Key;
            infraModel.IsRemoteInfra = infra.IsRemoteInfra;
            // The receiving Synchronize(InfraModel, Infra) copies this value, and it decides
            // whether GetSynchroWebClient can reach that infra.
            infraModel.SynchronizeApi = infra.SynchronizeApi;
        }

        /// <summary>
        /// Add a job to synchronize infra 
        /// </summary>
        private static void AddInfraSynchJob(int classId, int objectId, Context context, bool isDeleted = false, InfraSynchJobParams infraSynchJobParams = null)
        {
            // With no params, a new record is built from the arguments with NumAttempts 1. With
            // params, classId, objectId and isDeleted are ignored and only the counter is raised.
            // Example: a record arriving with 1 is saved with 2.
            if (infraSynchJobParams == null)
            {
                infraSynchJobParams = new InfraSynchJobParams { ObjectClassId = classId, ObjectId = objectId, IsDeleted = isDeleted, NumAttempts = 1 };
            }
            else
            {
                // This changes the passed object in place, so the caller also sees the incremented
                // count.
                infraSynchJobParams.NumAttempts = infraSynchJobParams.NumAttempts + 1;
            }

            AddInfraSynchJob(infraSynchJobParams, context);
        }

        /// <summary>
        /// Add a job to synchronize infra 
        /// </summary>
        private static void AddInfraSynchJob(InfraSynchJobParams infraSynchJobParams, Context context)
        {
            // The params are stored as JSON in the job's Parameters under the type
            // "InfraSynchJob". Changing InfraSynchJobParams changes the shape of the stored JSON.
            JobDef jobDef = new JobDef(context);
            jobDef.Parameters = JsonConvert.SerializeObject(infraSynchJobParams);
            jobDef.Type = "InfraSynchJob";
            // A first attempt is not delayed. From the second attempt on, the start is delayed by
            // 30000 ms, which is 30 seconds. The delay is fixed and does not grow with
            // NumAttempts.
            if (infraSynchJobParams.NumAttempts > 1)
            {
                jobDef.DelayedStartMs = 30000;
            }
            // Nothing is retried here directly. Apart from the log, the saved job record is the
            // only trace of the failure.
            jobDef.Save();
        }

        /// <summary>
        /// Reconciles entity.Notes with the model's notes using a key made of date and text. Local
        /// notes absent from the model are removed, model notes absent locally are added, and
        /// matching notes are left untouched, so a note whose text changed counts as one removal
        /// and one addition.
        /// </summary>
        private static void SynchNotes(Entity entity, EntityModel entityModel)
        {
            if (entityModel.Notes != null && entityModel.Notes.Any())
            {
                // ToDictionary needs unique keys on each side. Two notes with the same date and
                // text in one list make it throw ArgumentException.
                var entityNotes = entity.Notes.ToDictionary(x => ToNoteKey(x.Value, x.Date), y => y);
                var entityModelNotes = entityModel.Notes.ToDictionary(x => ToNoteKey(x.Value, x.Date), y => y);

                // Remove
                foreach (var entityNote in entityNotes)
                {
                    // The loop enumerates the dictionary, not entity.Notes, so removing from the
                    // collection inside the loop does not disturb the enumeration.
                    if (!entityModelNotes.ContainsKey(entityNote.Key))
                    {
                        entity.Notes.Remove(entityNote.Value);
                    }
                }

                // Add
                foreach (var entityModelNote in entityModelNotes)
                {
                    // New notes are created with this entity as owner and in its context, with
                    // value and date copied from the model.
                    if (!entityNotes.ContainsKey(entityModelNote.Key))
                    {
                        entity.Notes.Add(new Note(entity, entity.Context) { Value = entityModelNote.Value.Value, Date = entityModelNote.Value.Date });
                    }
                }
            }
            else
            {
                // Null or empty model notes clear every local note. The Any check skips Clear when
                // there is nothing to clear.
                if (entity.Notes.Any())
                {
                    entity.Notes.Clear();
                }
            }
        }

        private static string ToNoteKey(string noteValue, DateTime? dateTime)
        {
            // The key is the date's default string form, or an empty string when there is no date,
            // followed by an underscore and the text. Example: no date and text "abc" give "_abc".
            // A date gives its current-culture general format, so two dates that differ only below
            // one second produce the same key.
            string key = dateTime != null ? dateTime.ToString() : "";
            return key + "_" + noteValue;
        }




        /// <summary>
        /// Created on first access with a fixed logger name, then cached in m_logger.
        /// </summary>
        private static Logger Log
        {
            get
            {
                if (m_logger == null) m_logger = Logger.GetLogger("OBVATO.Core.MultiEntities.utils.InfraSynchHelper");
                return m_logger;
            }
        }
    }

}
