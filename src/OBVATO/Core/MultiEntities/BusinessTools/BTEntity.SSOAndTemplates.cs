/*
 * Builds entity report search criteria, keeps the mappings between a partner's external SSO ids
 * and hub logins or entities, creates entities from a published template backup, and finds or
 * creates each entity's report result database. Every SSO lookup filters an IdMappingCollection
 * scoped by c_SSOExternalUserId on partner entity id, external id and the mapped object's class
 * id, then uses the first match. PublishEntityTemplate writes the database backup and documents
 * into a folder under TemplateBackupDir named by the template key. CreateEntityFromTemplate later
 * reads that same folder, so a template must be published before entities are created from it.
 */
using OBVATO.Licensing.LicensingSvc;
using System;
using System.Collections.Generic;
using OBVATO.Utilities;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.ImportExport.Interface;
using OBVATO.ImportExport.DataObjects;
using OBVATO.WebApi.Client;
using System.IO;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.AuthenticationApi.Client;
using OBVATO.Licensing.Management.DataObjects;
using OBVATO.Utilities.Logging;
using OBVATO.Core.SSO;
using OBVATO.Core.Types;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DBDescriptor;
using OBVATO.Core.Benchmark.DataObjects;
using OBVATO.Core.Benchmark.BusinessTools;
using OBVATO.Core.DBDescriptor.DataObjects;
using OBVATO.Core.Report.BusinessTools;
using OBVATO.Core.Report.DataObjects;
using OBVATO.Core.MultiEntities.Interface;
using OBVATO.Core.Report;
using OBVATO.Types.StateMachine;
using OBVATO.Core.API.DataObjects;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public partial class BTEntity
    {
        /// <summary>
        /// Each non-blank search word becomes its own group of five Contains criteria joined by Or,
        /// matching entity name, internal name, key, the list entity's user string name through
        /// UserStringRef, and login user name. The groups, the filter criteria and
        /// additionalCritria are added to one outer Criteria with Add's default operator. For
        /// example, words "acme" and "eu" give two groups. Null is returned instead of an empty
        /// Criteria when nothing was added, as with null words, all-blank words, null filters and
        /// null extra criteria.
        /// </summary>
        public static Criteria BuildEntityReportCriteria(string[] searchWords, FilterCollection filters, ICriteria additionalCritria)
        {
            var additionalCriteria = new Criteria();
            if (searchWords != null)
            {
                // Blank and whitespace-only words are dropped before a group is built, so they add
                // no Contains criterion.
                foreach (string searchWord in searchWords.Where(x => !String.IsNullOrWhiteSpace(x)))
                {
                    var query = new Criteria();
                    query.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.Name, searchWord, Criterion.Operators.Contains), Criteria.LogicalOperartors.Or);
                    query.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.InternalName, searchWord, Criterion.Operators.Contains), Criteria.LogicalOperartors.Or);
                    query.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.Key, searchWord, Criterion.Operators.Contains), Criteria.LogicalOperartors.Or);
                    query.Add(new Criterion(ListEntity.ClassId, UserStringAttributes.Name, searchWord, Criterion.Operators.Contains, nameof(ListEntity.UserStringRef)), Criteria.LogicalOperartors.Or);
                    query.Add(new Criterion(CoreLoginEntity.ClassId, UserLoginAttributes.UserName, searchWord, Criterion.Operators.Contains), Criteria.LogicalOperartors.Or);
                    additionalCriteria.Add(query);
                }
            }

            if (filters != null)
            {
                additionalCriteria.Add(filters.ToCriteria());
            }

            // The parameter (spelled additionalCritria) is distinct from the local
            // additionalCriteria and is appended last as one nested criteria.
            if (additionalCritria != null)
            {
                additionalCriteria.Add(additionalCritria);
            }

            return additionalCriteria.IsEmpty ? null : additionalCriteria;

        }

        /// <summary>
        /// Creation is refused as soon as HasAccessToSSOEntities reports existing access for this
        /// login, partner and internal id. Otherwise it is allowed only when at least one entity
        /// template with this partner entity id is active. Any precondition exception from the
        /// access check propagates unchanged.
        /// </summary>
        public static bool CanCreateSSOEntity(Context hubContext, string loginName, string partnerEntityID, string internalID)
        {
            if (HasAccessToSSOEntities(hubContext, loginName, partnerEntityID, internalID))
            {
                return false;
            }

            var entityTemplateCol = new EntityTemplateCollection(hubContext);
            var criteria = new Criteria();
            criteria.Add(new Criterion(MultiEntitiesEnum.EntityTemplate, EntityTemplateAttributes.PartnerEntityId, partnerEntityID), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MultiEntitiesEnum.EntityTemplate, EntityTemplateAttributes.IsActive, true), Criteria.LogicalOperartors.And);
            entityTemplateCol.Load(criteria);
            return (entityTemplateCol.Count > 0);

        }

        /// <summary>
        /// Preconditions throw when the context is null or loginName is blank. An unknown login,
        /// matched case-insensitively on user name, returns false rather than throwing. With an
        /// internal id, access means a mapping from partner and internal id to an entity exists.
        /// Without one, it counts active entities carrying this partner entity id.
        /// </summary>
        public static bool HasAccessToSSOEntities(Context hubContext, string loginName, string partnerEntityID, string internalID)
        {
            Preconditions.Create()
                .Requires(hubContext != null, "context is not defined!")
                .Requires(!String.IsNullOrWhiteSpace(loginName), "loginName is not defined!")
                .Check();

            UserLogin login = new UserLogin(hubContext);
            Status loadStatus = login.Load(new Criterion(CoreLoginEntity.ClassId, UserLoginAttributes.UserName, loginName, Criterion.Operators.EqualsIgnoreCase));
            if (loadStatus != Status.OK)
            {
                return false;
            }

            // Cloning keeps the caller's context unchanged when the found login id and its
            // restricted-user role ids are set. The entity count below then runs under that user
            // instead of the caller.
            var contextClone = hubContext.Clone();
            contextClone.CurrentLoginId = login.Id;
            contextClone.CurrentProfileIds = BTRole.GetRoleIdsFromUserId(login.Id, RoleSystemId.RestrictedUsers, hubContext);

            if (!string.IsNullOrEmpty(internalID))
            {
                return GetEntityFromSSOInternalId(hubContext, partnerEntityID, internalID) != null;
            }
            else
            {
                var entityCollection = new EntityCollection(contextClone);
                var criteria = new Criteria();
                criteria.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.IsActive, true), Criteria.LogicalOperartors.And);
                criteria.Add(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.PartnerEntityId, partnerEntityID), Criteria.LogicalOperartors.And);
                return entityCollection.QueryCount(criteria) > 0;
            }
        }
        /// <summary>
        /// Resolves the user name for a partner's external user id. When a login mapping exists and
        /// a different non-empty userName is passed, the hub account and then the entity account
        /// are renamed, and the mapping is moved to an existing login named userName. Without a
        /// mapping, one is created to the login named userName when that login exists. The return
        /// value is the mapped or replacement login's name. userName is returned instead when no
        /// mapping exists or the mapped login cannot be created.
        /// </summary>
        public static string GetUserNameFromSSOInternalId(Context context, string partnerEntityID, string internalID, string userName)
        {
            var idMappingCollection = new IdMappingCollection(c_SSOExternalUserId, context);
            var criteria = new Criteria();
            criteria.Add(new Criterion(MappingEntity.ClassId, IdMappingAttributes.ExternalClassId, partnerEntityID), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MappingEntity.ClassId, IdMappingAttributes.ExternalId, internalID), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MappingEntity.ClassId, IdMappingAttributes.ObjectClassId, ClassIds.Get(typeof(UserLogin))), Criteria.LogicalOperartors.And);
            idMappingCollection.Load(criteria);

            if (idMappingCollection.Count > 0)
            {
                // Only the first mapping is used if several match the same partner, external id
                // and class.
                IdMapping mapping = idMappingCollection.FirstOrDefault();
                var userlogin = Singleton<UserLoginCreator>.Instance.Create(mapping.ObjectId, context);
                if (userlogin != null)
                {
                    if (!String.IsNullOrEmpty(userName) && userlogin.UserName != userName)
                    {
                        Entity entity = null;
                        if (!string.IsNullOrEmpty(internalID))
                        {
                            entity = GetEntityFromSSOInternalId(context, partnerEntityID, internalID);

                        }
                        else
                        {
                            // Without an internal id, the entity is the first of the login's
                            // entities whose PartnerEntityId equals the partner id.
                            var entities = GetEntities(userlogin.UserName, context, partnerEntityID).Where(x => x.PartnerEntityId == partnerEntityID);
                            entity = entities.FirstOrDefault();
                        }
                        if (entity != null)
                        {

                            string error = string.Empty;
                            // The hub rename comes first, and the entity-side rename is attempted
                            // only after it returns OK. Two outcomes are possible: the accounts
                            // end up renamed together, or the hub rename is reverted.
                            var status = BTAccount.ChangeHUBUsername(userlogin.UserName, userName, entity.Key, context, out error);
                            if (status == Status.OK)
                            {
                                // The same error variable is reused, so after a successful hub
                                // rename it holds the entity rename's message.
                                status = BTAccount.CallChangeEntityUsername(userlogin.UserName, userName, entity.Key, context, out error);
                                if (status != Status.OK)
                                {

                                    string entityError = string.Empty;
                                    // This reverts the hub rename, from userName back to the old
                                    // name, when the entity rename fails. Its own message goes to
                                    // entityError and is not logged.
                                    BTAccount.ChangeHUBUsername(userName, userlogin.UserName, entity.Key, context, out entityError);

                                }


                            }
                            // The message is logged when it is non-empty, whichever rename
                            // produced it. The mapping update below still runs after a failure.
                            if (!String.IsNullOrEmpty(error)) { Log.Error($"{nameof(GetUserNameFromSSOInternalId)} - changing SSO entities userlogin - entity: {entity.Key} - {error}"); };
                        }

                        // The mapping is repointed only when a login named userName exists and has
                        // a different id from the mapped login. For example, a mapping to login 7
                        // with a login 9 named userName is saved with ObjectId 9, and login 9's
                        // name is returned.
                        var innerUserLogin = BTUserLogin.FindByUserName(userName, false, context);
                        if (innerUserLogin != null && innerUserLogin.Id != userlogin.Id)
                        {
                            mapping.ObjectId = innerUserLogin.Id;

                            mapping.Save();

                        }
                        // innerUserLogin can be null when no login with userName is found, and the
                        // mapped login is then kept.
                        userlogin = innerUserLogin ?? userlogin;
                    }
                    return userlogin.UserName;

                }
            }
            else
            {
                if (!String.IsNullOrEmpty(userName))
                {  
                    // A new mapping is stored only when a login with userName exists. Otherwise
                    // nothing is saved, and userName is still returned unchanged.
                    var userlogin = BTUserLogin.FindByUserName(userName, false, context);
                    if (userlogin != null)
                    {

                        var mapping = new IdMapping(context)
                        {
                            ExternalName = c_SSOExternalUserId,
                            ExternalClassId = partnerEntityID,
                            ExternalId = internalID,
                            ObjectClassId = ClassIds.Get(typeof(UserLogin)),
                            ObjectId = userlogin.Id,
                        };

                        mapping.Save();
                    }

                }
            }


            return userName;
        }

        /// <summary>
        /// Uses the same filter as the login lookup, but with Entity's class id. It returns the
        /// entity built by EntityCreator from the first mapping's ObjectId, or null when no mapping
        /// matches.
        /// </summary>
        public static Entity GetEntityFromSSOInternalId(Context context, string partnerEntityID, string internalID)
        {
            var idMappingCollection = new IdMappingCollection(c_SSOExternalUserId, context);
            var criteria = new Criteria();
            criteria.Add(new Criterion(MappingEntity.ClassId, IdMappingAttributes.ExternalClassId, partnerEntityID), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MappingEntity.ClassId, IdMappingAttributes.ExternalId, internalID), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MappingEntity.ClassId, IdMappingAttributes.ObjectClassId, ClassIds.Get(typeof(Entity))), Criteria.LogicalOperartors.And);
            idMappingCollection.Load(criteria);

            if (idMappingCollection.Count > 0)
            {
                IdMapping mapping = idMappingCollection.FirstOrDefault();
                var entity = Singleton<EntityCreator>.Instance.Create(mapping.ObjectId, context);
                return entity;

            }

            return null;
        }
        /// <summary>
        /// Insert-or-update of the mapping for partner, internal id and object class. An existing
        /// mapping is saved only when its ObjectId differs. For example, a mapping already at
        /// object 12 called with 12 returns OK without a write, while 15 saves ObjectId 15. The
        /// result is OK or the status of the one Save performed.
        /// </summary>
        public static Status UpdateSSOInternalIdMapping(Context context, string partnerEntityID, string internalID, int objectClassId, int objectId)
        {

            Status status = Status.OK;
            var idMappingCollection = new IdMappingCollection(c_SSOExternalUserId, context);
            var criteria = new Criteria();
            criteria.Add(new Criterion(MappingEntity.ClassId, IdMappingAttributes.ExternalClassId, partnerEntityID), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MappingEntity.ClassId, IdMappingAttributes.ExternalId, internalID), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MappingEntity.ClassId, IdMappingAttributes.ObjectClassId, objectClassId), Criteria.LogicalOperartors.And);
            idMappingCollection.Load(criteria);

            if (idMappingCollection.Count > 0)
            {
                IdMapping mapping = idMappingCollection.FirstOrDefault();
                if (mapping.ObjectId != objectId)
                {
                    mapping.ObjectId = objectId;
                    status = mapping.Save();
                }

            }
            else
            {
                var mapping = new IdMapping(context)
                {
                    ExternalName = c_SSOExternalUserId,
                    ExternalClassId = partnerEntityID,
                    ExternalId = internalID,
                    ObjectClassId = objectClassId,
                    ObjectId = objectId,
                };

                status = mapping.Save();

            }

            return status;
        }

        /// <summary>
        /// Requires TemplateBackupDir to be configured and the file
        /// TemplateBackupDir/templateKey/c_EntityTemplateBackup to exist, both written by
        /// PublishEntityTemplate. Each failing step logs a specific message and throws an Exception
        /// carrying the single CoreStrings.EntityCreationFromTemplateError text, so callers see one
        /// message for every failure. The steps run in this order: build, adjust dates, register,
        /// name and create the database, restore the backup, set up, restore documents, clone
        /// resources and synchronize.
        /// </summary>
        public static Entity CreateEntityFromTemplate(Context hubcontext, Entity entityTemplate, UserLogin newUser, string newEntityName, string partnerEntityId, DateTime? startDate, DateTime? endDate, int entityTemplateId)
        {
            Entity newEntity = null;

            using (var logger = LoggerHelper.CreateMethodLogger(Log, "CreateSSOEntity"))
            {

                var config = hubcontext.GetMultiEntitiesConfig();
                if (string.IsNullOrEmpty(config.TemplateBackupDir))
                {
                    string error = $"TemplateBackupDir is not set in config.";
                    logger.Error(error);
                    throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                }

                var entityTemplateBackupPath = Path.Combine(config.TemplateBackupDir, entityTemplate.Key);
                var backupFile = Path.Combine(entityTemplateBackupPath, c_EntityTemplateBackup);
                if (!File.Exists(backupFile))
                {
                    string error = $"Could not find entity Template";
                    logger.Error(error);
                    throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                }

                // On remote infrastructure the entity is first initialized on the hub through the
                // API as a clone of the template id. The local Entity is then built from the
                // returned model. Otherwise it is built locally from the template's host, app
                // environment, edition and AsUser. Both branches set the partner id, the start and
                // end dates and the template id.
                if (hubcontext.GetIsRemoteInfra() == true)
                {
                    using (AuthenticatioAPIClient apiClient = GetHubWebClient(hubcontext, null))
                    {
                        // A null API client is treated like a failed initialization and throws the
                        // same generic error.
                        if (apiClient == null)
                        {
                            string error = $"Unable to intialize the new entity on the hub.";
                            logger.Error(error);
                            throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                        }

                        EntityModel apiEntityModel = ATEntityForServices.InitializeNewEntity(apiClient, new InitializeEntityForm()
                        {
                            AppEnvKey = entityTemplate.AppEnvRef.AppEnvKey,
                            EditionId = entityTemplate.EditionId,
                            HostId = entityTemplate.HostId,
                            Name = newEntityName,
                            Owner = newUser.UserName,
                            CloneFromEntityId = entityTemplate.Id,
                            ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey()
                        });
                        if (apiEntityModel == null)
                        {
                            string error = $"Unable to intialize the new entity on the hub.";
                            logger.Error(error);
                            throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                        }

                        newEntity = OBVATO.Core.MultiEntities.utils.InfraSynchHelper.CreateEntity(apiEntityModel, hubcontext);
                        newEntity.AsUser = entityTemplate.AsUser;
                        newEntity.PartnerEntityId = partnerEntityId;
                        newEntity.Start = startDate;
                        newEntity.End = endDate;
                        newEntity.EntityTemplateId = entityTemplateId;
                    

                    }
                }
                else
                {
                    newEntity = new Entity(hubcontext);
                    newEntity.Name = newEntityName;
                    newEntity.HostId = entityTemplate.HostId;
                    newEntity.AppEnvId = entityTemplate.AppEnvId;
                    newEntity.EditionId = entityTemplate.EditionId;
                    newEntity.AsUser = entityTemplate.AsUser;
                    newEntity.PartnerEntityId = partnerEntityId;
                    newEntity.Start = startDate;
                    newEntity.End = endDate;
                    newEntity.EntityTemplateId = entityTemplateId;
                }
                // Dates are filled from the template's expiration settings before Register.
                // AdjustLifetime's return value is not used here.
                if (newEntity.EntityTemplateId != 0)
                {
                    AdjustLifetime(newEntity);
                }


                var status = newEntity.Register();
                if (status != Status.OK)
                {
                    string error = $"Unable to register the new entity.";
                    logger.Error(error);
                    throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                }

                // The database name must be set before SetNewDBinfo and CreateNew, which create
                // the database that the backup is restored into.
                if (!newEntity.SetDatabaseName())
                {
                    string error = $"Unable to set database name for the new entity.";
                    logger.Error(error);
                    throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                }

                SetNewDBinfo(newEntity);

                status = CreateNew(newEntity, "");
                if (status != Status.OK)
                {
                    string error = $"Unable to create the database.";
                    logger.Error(error);
                    throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                }

                // The restore runs through a context opened with "postgres" on the new entity's
                // host, not through a context on the new database itself.
                var rootConnection = BTHost.CreateContext(newEntity.HostId, "postgres");
                if (!Restore(backupFile, newEntity.DatabaseName, rootConnection))
                {
                    string error = $"Unable to restore backup.";
                    logger.Error(error);
                    throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                }

                // directoryPath is the folder of the template core module's document path, and it
                // is passed to Setup for the new entity.
                var coreModule = GetCoreModule(entityTemplate);
                var directoryPath = Path.GetDirectoryName(coreModule.GetJCDocumentPath());

                // IsActive is set before Setup runs. Licensing data and edition come from the
                // template, not from the new entity.
                newEntity.IsActive = true;
                var licensingData = GetLicensingData(entityTemplate, false);
                SetupEdition(licensingData, entityTemplate);

                status = Setup(newEntity, licensingData, newUser, hubcontext, GetDatabaseKind(entityTemplate), entityTemplate.Parent?.Key, directoryPath);
                if (status != Status.OK)
                {
                    string error = $"Unable to setup the new entity.";
                    logger.Error(error);
                    throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                }

                // The new entity's context is created only after Setup. Documents are then
                // restored into it from the same template backup folder that held the database
                // backup.
                var contextNewEntity = CreateContext(newEntity, null, true);
                var contextTemplate = CreateContext(entityTemplate);


                status = RestoreEntityTemplateDocuments(entityTemplateBackupPath, contextNewEntity);
                if (status != Status.OK)
                {
                    string error = $"Unable to copy JaltetroDocs.";
                    logger.Error(error);
                    throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                }
                if (CloneResources(entityTemplate, newEntity) != Status.OK)
                {
                    string error = $"An error occured while cloning the resource.";
                    logger.Error(error);
                    throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                }

                // Synchronization to the other infrastructure runs last, after database, documents
                // and resources are in place.
                if (InfraSynchHelper.Synchronize(newEntity) != Status.OK)
                {
                    string error = $"An error occured while synchronizing entity to other infra.";
                    logger.Error(error);
                    throw new Exception(CoreStrings.EntityCreationFromTemplateError);
                }
                return newEntity;
            }
        }

        /// <summary>
        /// Returns false and changes nothing when the entity has no template id, no loaded
        /// template, or no ExpirationInDays. A missing Start becomes today. With sliding
        /// expiration, End is always reset to today plus the expiration days. Otherwise End is set
        /// only when missing, counted from Start. For example, with 30 days, not sliding, and both
        /// dates null, Start becomes today, End becomes today plus 30, and the result is true.
        /// </summary>
        private static bool AdjustLifetime(Entity entity)
        {
            bool adjust = false;

            if (entity.EntityTemplateId == default || entity.EntityTemplateRef == null || !entity.EntityTemplateRef.ExpirationInDays.HasValue)
            {
                return false;
            }

            if (!entity.Start.HasValue)
            {
                entity.Start = DateTime.Today;
                adjust = true;
            }

            // In the sliding case adjust is overwritten with whether End changed, compared by
            // value against the previous nullable date.
            if (entity.EntityTemplateRef.IsExpirationSliding.GetValueOrDefault())
            {
                var prevEnd = entity.End;
                entity.End = DateTime.Today.AddDays(entity.EntityTemplateRef.ExpirationInDays.Value);
                adjust = !prevEnd.Equals(entity.End);
            }

            if (!entity.End.HasValue)
            {
                entity.End = entity.Start.Value.AddDays(entity.EntityTemplateRef.ExpirationInDays.Value);
                adjust = true;
            }

            return adjust;
        }




        /// <summary>
        /// Writes the entity's database backup and then its documents into
        /// TemplateBackupDir/entityKey, creating the folder if needed. CreateEntityFromTemplate
        /// later reads both from that path. Unlike creation, each failure throws with its specific
        /// message rather than a generic one.
        /// </summary>
        public static void PublishEntityTemplate(Entity entity)
        {
            using (var logger = LoggerHelper.CreateMethodLogger(Log, "PublishEntity"))
            {
                var context = entity.Context;
                var config = context.GetMultiEntitiesConfig();
                if (string.IsNullOrEmpty(config.TemplateBackupDir))
                {
                    string error = $"TemplateBackupDir is not set in config.";
                    logger.Error(error);
                    throw new Exception(error);
                }

                var entityTemplateBackupPath = Path.Combine(config.TemplateBackupDir, entity.Key);
                if (!Directory.Exists(entityTemplateBackupPath))
                {
                    Directory.CreateDirectory(entityTemplateBackupPath);
                }
                var backupFile = Path.Combine(entityTemplateBackupPath, c_EntityTemplateBackup);
                // The file name c_EntityTemplateBackup must match the name
                // CreateEntityFromTemplate checks for, or published templates cannot be found.
                var status = Backup(entity, backupFile);
                if (status != Status.OK)
                {
                    string error = $"Failed to create backup.";
                    logger.Error(error);
                    throw new Exception(error);
                }
                var newEntityContext = CreateContext(entity);

                status = BackupEntityTemplateDocuments(newEntityContext, entityTemplateBackupPath);
                if (status != Status.OK)
                {
                    string error = $"Unable to copy JaltetroDocs.";
                    logger.Error(error);
                    throw new Exception(error);
                }
            }

        }

        /// <summary>
        /// The report result database lives on the host given by ReportResultDBHostId, and its name
        /// is derived from the entity key. For example, key "Acme" gives "acme_rpt". A host id of
        /// zero or less, or a null host context, throws. A missing database is created first, and
        /// both paths return a context built from the host's stored credentials, user, address and
        /// port.
        /// </summary>
        public static Context GetReportResultDBContext(Entity mainEntity)
        {
            var context = mainEntity.Context;
            var config = context.GetMultiEntitiesConfig();
            int reportResultDBHostId = config.ReportResultDBHostId;
            if (reportResultDBHostId <= 0)
            {
                throw new Exception("ReportResultDBHostId is not defined in multiconfig.xml");
            }
            // hostInfo comes from the host database info store and supplies the credentials and
            // address for the returned context.
            IHostDBInfoStore dib = Singleton<HostDBInfoStoreFactory>.Instance.Get();
            DBInfo hostInfo = dib.Get(reportResultDBHostId);
            Context dbContext = BTHost.CreateContext(reportResultDBHostId, "postgres");
            if (dbContext == null)
            {
                throw new Exception($"Unable to create context for hostId {reportResultDBHostId}");
            }
            string reportResultDBName = GetReportResultDBName(mainEntity.Key);
            // The existence check runs through the host context opened with "postgres". The report
            // database is created only when that check fails.
            if (!dbContext.Storage.IsDatabaseExist(reportResultDBName))
            {
                return CreateReportResultDB(reportResultDBName, context, hostInfo);
            }

            return BTReportResult.CreateContext(
                reportResultDBName,
                hostInfo.DbUserName,
                hostInfo.DbUserPassword,
                hostInfo.AsUser,
                hostInfo.Address,
                hostInfo.Port);
        }


        /// <summary>
        /// Callers pass the entity key. Lowercasing makes keys that differ only in case map to the
        /// same database name.
        /// </summary>
        private static string GetReportResultDBName(string entityName)
        {
            return entityName.ToLower() + "_rpt";
        }

        /// <summary>
        /// Creates the empty report database through a context opened with "postgres" on the host.
        /// It then returns a context on the new database using the host's credentials. A null host
        /// context or a failed creation throws, and the method logger is disposed in every case.
        /// </summary>
        private static Context CreateReportResultDB(string reportResultDBName, Context multiDBcontext, DBInfo hostInfo)
        {
            Context context = null;
            using (LoggerHelper.CreateMethodLogger(Log, nameof(CreateReportResultDB)))
            {
                Context rootContext = BTHost.CreateContext(hostInfo.HostId, "postgres");
                if (rootContext == null)
                {
                    throw new Exception($"Unable to create context for hostId {hostInfo.HostId}");
                }
                if (!CreateDatabase(reportResultDBName, "", rootContext))
                {
                    throw new Exception($"Unable to create DB {reportResultDBName}");
                }
                context = BTReportResult.CreateContext(
                    reportResultDBName,
                    hostInfo.DbUserName,
                    hostInfo.DbUserPassword,
                    hostInfo.AsUser,
                    hostInfo.Address,
                    hostInfo.Port);
            }

            return context;
        }


    }
}
