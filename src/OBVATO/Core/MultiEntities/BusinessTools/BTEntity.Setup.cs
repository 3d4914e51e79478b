/*
 * Sets up and tears down entities recorded in a hub database. It registers a new entity row,
 * creates the entity's database, database user and per-entity context, and wires in licensing, the
 * document folder, the owner and the parent; it later removes an owner or detaches permissions,
 * licensing and jobs. Setup is the central sequence: it creates a licensing account, calls
 * SetupDatabase to get an entity context, runs the owner, document path, licensing settings,
 * service copy, parent and URL steps in that order, then saves the entity and syncs licensing
 * data, returning at the first status that is not NoError. Entity contexts come from
 * CreateContext, which checks the infrastructure key, resolves the host address through
 * GetHostBDInfo and copies the hub's multi-entities configuration into the new context. Database
 * creation and deletion retry with fixed sleeps, so both can block the calling thread for several
 * seconds or more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Benchmark;
using OBVATO.Core.Report;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Types;
using LicensingMS = OBVATO.Licensing.LicensingSvc;
using System.IO;
using OBVATO.Core.Storage;
using OBVATO.Classes;
using OBVATO.Licensing;
using OBVATO.Utilities.Helpers;
using OBVATO.Core.BusinessTools;
using System.Diagnostics;
using System.Threading;


namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public partial class BTEntity
    {
        /// <summary>
        /// Determines whether the entity is a template entity
        /// </summary>
        /// <param name="entityId"></param>
        /// <param name="hubContext"></param>
        /// <returns></returns>
        public static bool IsTemplateEntity(int entityId, Context hubContext)
        {
            // Counts EntityTemplate rows whose EntityId equals entityId through the hub context;
            // any count above zero marks the entity as a template, so an id with no template row
            // yields false.
            EntityTemplateCollection template = new EntityTemplateCollection(hubContext);
            Criteria templateCriteria = new Criteria();
            templateCriteria.Add(new Criterion(MultiEntitiesEnum.EntityTemplate, EntityTemplateAttributes.EntityId, entityId, Criterion.Operators.Equal));
            return template.QueryCount(templateCriteria) > 0;
        }

        /// <summary>
        /// Creates the entity's database login only when storage reports no user named DbUserName;
        /// an existing user is left unchanged and true is returned. A new user is flagged internal
        /// and created with the LOGIN NOINHERIT options on behalf of entity.AsUser, and the result
        /// is true only when Create returns NoError.
        /// </summary>
        public static bool CreateDbUser(Entity entity,  Context context)
        {
            bool isSuccessfulClone = true;
            if (!context.Storage.IsUserExists(entity.DbUserName))
            {
                User user = new User(entity.DbUserName, entity.DbUserPassword, context);
                user.IsInternal = true;

                isSuccessfulClone = user.Create("LOGIN NOINHERIT", entity.AsUser) == Status.NoError;
            }
            
            return isSuccessfulClone;
        }

        /// <summary>
        /// Creates dbName, passing a TEMPLATE setting only when template is non-blank so the new
        /// database is built from it; with a blank template, settings stays null. It tries up to 20
        /// times and sleeps 500 ms after each failure, so a persistent failure blocks about 10
        /// seconds (20 × 500 ms) before returning false.
        /// </summary>
        private static bool CreateDatabase(string dbName, string template, Context context)
        {
            Dictionary<string, string> settings = null;

            if (!string.IsNullOrWhiteSpace(template))
            {
                settings = new Dictionary<string, string>();
                settings.Add("TEMPLATE", template);
            }

            Status status = Status.Error;
            int currentAttemptCount = 0;
            do
            {
                status = context.Storage.CreateDatabase(dbName, settings);
                if (status != Status.NoError)
                {
                    Thread.Sleep(500);
                }

                currentAttemptCount++;
            }
            while (status != Status.NoError && currentAttemptCount < 20);

            return status == Status.NoError;
        }

        /// <summary>
        /// Deactivates rather than drops the entity's database user; the User is built from the
        /// entity's stored name and password, and the Status from Deactivate is returned unchanged.
        /// </summary>
        private static Status DeleteUser(Entity entity,  Context context)
        {
            User user = new User(entity.DbUserName, entity.DbUserPassword, context);
            return user.Deactivate();
        }

        /// <summary>
        /// Gets the userlogin.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="loginName"></param>
        /// <param name="password">We should not send back the answer for validation.</param>
        /// <returns></returns>
        private static UserLogin GetUserLogin(Entity entity, string loginName, string password = null)
        {
            // Opens a context on the entity's own database with its database credentials, host
            // address and port, and the CoreLoginSchema_1_1 schema name; when no context can be
            // created, the method returns null rather than throwing.
            Context apContext =
                ContextHelper.CreateContext
                (entity.DbUserName, entity.DbUserPassword, entity.AsUser,
                entity.Host.Address, entity.Host.Port,
                new PostgresDb(entity.DatabaseName, true), null, false, "CoreLoginSchema_1_1");

            if (apContext == null)
            {
                return null;
            }

            // An unknown login name throws UnknownUserException, while a wrong password returns
            // null, so callers must handle both outcomes. With a null password the check is
            // skipped and the login is returned unverified.
            UserLogin uLogin = UserLogin.Load(loginName, apContext);
            if (uLogin == null)
            {
                throw new UnknownUserException(loginName);
            }

            // If a question has been posted to identify the user password
            if (password != null && !uLogin.IsCurrentPassword(password))
            {
                return null;
            }

            return uLogin;
        }

        /// <summary>
        /// Gets an existing Entity given its key.
        /// </summary>
        /// <param name="entityKey"></param>
        /// <param name="multiDBcontext"></param>
        /// <param name="checkIfEntityIsActive"></param>
        /// <returns></returns>
        public static Entity Get(string entityKey, Context multiDBcontext, bool checkIfEntityIsActive = true)
        {
            // GetHubContext replaces the supplied context before loading, so the Entity row is
            // read through the context it returns.
            multiDBcontext = GetHubContext(multiDBcontext);

            Entity entity = new Entity(multiDBcontext);
            // Loads by Key; any load status other than NoError becomes UnknownEntityException, so
            // a storage failure and a missing key look the same to callers.
            if (entity.Load(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.Key, entityKey)) != Status.NoError)
            {
                throw new UnknownEntityException(entityKey);
            }

            // Inactive entities are rejected only when checkIfEntityIsActive is true; SetupParent
            // passes false, so an inactive parent can still be linked.
            if (checkIfEntityIsActive && !entity.IsActive)
            {
                throw new EntityInactiveException(entityKey); 
            }

            return entity;
        }

        /// <summary>
        /// Deletes a database.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="context">The context.</param>
        /// <param name="maxNumAttemps">The maximum number of delete attempts</param>
        /// <returns></returns>
        private static Status DeleteDatabase(string databaseName, Context context, int maxNumAttemps = 12)
        {
            // Each attempt takes a fresh storage reference, opens it and deletes; an exception
            // becomes Status.Error and the reference is closed with that exception. A failed
            // attempt sleeps 5 seconds, so the default 12 attempts can block about 60 seconds, and
            // the last failing Status is returned.
            Status status = Status.NoError;
            int attemptCount = 0;
            do
            {
                DbStorageRef dbref = context.Storage.NewReference();
                try
                {
                    dbref.Open(false);
                    status = dbref.Storage.DeleteDatabase(databaseName);
                    dbref.Close();
                }
                catch (Exception exception)
                {
                    status = Status.Error;
                    dbref.Close(exception);
                }

                if (status != Status.NoError)
                {
                    attemptCount++;
                    System.Threading.Thread.Sleep(5000);
                }
            }
            while (status != Status.NoError && attemptCount < maxNumAttemps);
            
            return status;
        }


        public static Context CreateContext(Entity entity, IJCProgress progress = null, bool allowUpdate = false, ContextHelper.CreateDbDescriptorFunc dbDescriptorCreator = null)
        {
            // Checks entity for null before entity.Context is read, then delegates to the overload
            // with the entity's own context acting as the hub context.
            Preconditions
               .Create()
               .Requires(entity != null, "entity is not defined!")
               .Check();

            return CreateContext(entity, entity.Context, progress, allowUpdate, dbDescriptorCreator);
        }

        private static DBInfo GetHostBDInfo(Entity entity)
        {
            // Looks up the host's connection info by HostId in the store that
            // HostDBInfoStoreFactory provides; if the factory returns no store, or the store has
            // no entry, TryGetDBInfoFromHubDb is used instead.
            DBInfo hostDBInfo = Singleton<HostDBInfoStoreFactory>.Instance.Get()?.Get(entity.HostId);

            if (hostDBInfo == null)
            {
                hostDBInfo = TryGetDBInfoFromHubDb(entity);
            }

            return hostDBInfo;
        }

        /// <summary>
        /// Tries to create a context specific to the entity.
        /// !!! Be careful not to recursively call "GetContext" !!!
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="multiDBcontext"></param>
        /// <param name="progress"></param>
        /// <param name="allowUpdate"></param>
        /// <param name="dbDescriptorCreator"></param>
        /// <returns></returns>
        public static Context CreateContext(Entity entity, Context multiDBcontext, IJCProgress progress = null, bool allowUpdate = false, ContextHelper.CreateDbDescriptorFunc dbDescriptorCreator = null)
        {
            // The current process name is the session label for every connection this method
            // opens.
            string session = $"{Process.GetCurrentProcess().ProcessName}";

            Context context = null;

            // Entities from another infrastructure are refused: AppEnvRef.InfraRef.Key must equal
            // the hub configuration's CurrentInfraKey, otherwise CreateContextException is thrown
            // before any connection is made.
            if (entity.AppEnvRef.InfraRef.Key != multiDBcontext.GetMultiEntitiesConfig().CurrentInfraKey)
            {
                throw new CreateContextException(entity.Key);
            }

            DBInfo hostDBInfo = GetHostBDInfo(entity);                     
         
            // Without a descriptor factory, two contexts are built. A temporary one on the login
            // database exists only to obtain the CoreModule, which then produces the full database
            // descriptor for the real context opened with the WebCacheSchema_1_0 schema name.
            if (dbDescriptorCreator == null)
            {
                Context tempContext = ContextHelper.CreateContext
                   (entity.DbUserName, entity.DbUserPassword, entity.AsUser,
                   hostDBInfo.Address, hostDBInfo.Port, session,
                   new JCLoginDb(entity.DatabaseName, true), progress, allowUpdate);

                CoreModule coreModule = CoreModule.GetCoreModule(tempContext);

                context = ContextHelper
                   .CreateContext(entity.DbUserName, entity.DbUserPassword, entity.AsUser,
                   hostDBInfo.Address, hostDBInfo.Port, session,
                   coreModule.CreateDatabaseDescriptor(entity.DatabaseName), progress, allowUpdate, "WebCacheSchema_1_0");
            }
            else
            {
                // A supplied dbDescriptorCreator receives the entity's database name, and its
                // descriptor is used directly, so no temporary context is opened.
                context = ContextHelper
                   .CreateContext(entity.DbUserName, entity.DbUserPassword, entity.AsUser,
                   hostDBInfo.Address, hostDBInfo.Port, session,
                   dbDescriptorCreator(entity.DatabaseName), progress, allowUpdate);
            }

            // A null context from either branch becomes CreateContextException carrying the entity
            // key.
            if (context == null)
            {
                throw new CreateContextException(entity.Key);
            }

            // The new context carries the entity key, the hub's multi-entities configuration and a
            // job context creator. The creator lambda captures multiDBcontext and reads its
            // configuration each time it runs, not now.
            context.SetEntityKey(entity.Key);            
            context.SetMultiEntitiesConfig(multiDBcontext.GetMultiEntitiesConfig());
            context.SetJobContextCreator(() => multiDBcontext.GetMultiEntitiesConfig().CreateContext(null));
            // Marks the context as an entity environment; the app environment key is set only when
            // AppEnvRef is present.
            context.Environment = ContextEnvironment.Entity;
            if (entity.AppEnvRef != null)
            {
                context.SetAppEnvironmentKey(entity.AppEnvRef.AppEnvKey);
            }

            return context;
        }

        public static Entity InitializeNewEntity(string name, string appEnvKey, int? hostId, int? editionId, string owner, string entityKey, Context multiDBContext)
        {
            // Requires a hub context and an app environment key; a null GetIsRemoteInfra counts as
            // local, and a remote infrastructure is refused. Name, host, edition and owner are
            // optional.
            Preconditions
               .Create()
               .Requires(multiDBContext != null, "context is not defined!")
               .Requires(appEnvKey != null, "appEnvKey is not defined!")
               .Requires(!multiDBContext.GetIsRemoteInfra().GetValueOrDefault(), "must be called from a local hub!")
               .Check();

            // An unknown app environment key throws a plain Exception before any entity is built.
            AppEnvironment appEnv = BTAppEnvironment.GetByKey(appEnvKey, multiDBContext);
            if (appEnv == null)
            {
                throw new Exception($"Unkown app environment: {appEnvKey}");
            }

            // Without a hostId, a host is chosen for the app environment's infrastructure through
            // BTHost.FindHostForInfra; if none is found, an Exception is thrown before any entity
            // row exists.
            hostId = hostId ?? BTHost.FindHostForInfra(appEnv.InfraId, multiDBContext);
            if (hostId == null)
            {
                throw new Exception($"No host found for the : {appEnvKey}");
            }

            // A null name becomes an empty string, the caller's entityKey is used as given, and
            // EditionId is set only when editionId has a value.
            Entity entity = new Entity(multiDBContext);
            entity.Name = name ?? string.Empty;
            entity.HostId = hostId.Value;
            entity.AppEnvRef = appEnv;
            entity.Key = entityKey;
            if (editionId != null)
            {
                entity.EditionId = editionId.Value;
            }

            // A blank owner leaves Owner unset; otherwise the result of looking the user name up
            // on the hub is assigned directly.
            if (!string.IsNullOrWhiteSpace(owner))
            {
                entity.Owner = BTUserLogin.FindByUserName(owner, false, multiDBContext);
            }

            // Register persists the entity; any status other than NoError is raised as an
            // Exception that includes the status, so a returned entity has been registered.
            var createStatus = entity.Register();
            if (createStatus != Status.NoError)
            {
                throw new Exception($"An error occured when trying to initialize a new entity: {createStatus}");
            }

            return entity;           
        }
 

        /// <summary>
        ///  : The actual creation of the entity including setting the database.
        /// </summary>
        /// <param name="entity"></param>
        /// <param name="multiDBcontext"></param>
        /// <param name="databaseType">a jaltetro datakind</param>
        /// <param name="parentKey"></param>
        /// <returns></returns>
        private static Status Setup(Entity entity, LicensingMS.DCLicensingData licensingData, UserLogin owner, Context multiDBcontext, string databaseType, string parentKey, string gedRootPath = null)
        {
            // A licensing account is created first for the owner's user name, or for null when
            // there is no owner. A null credential returns Error before anything else is touched;
            // otherwise its ExternalId becomes the entity's LicenceExternalId.
            LicensingMngtSvcHelper licenseMngHelper = new LicensingMngtSvcHelper(multiDBcontext);
            string ownerName = owner != null ? owner.UserName : null;
            LicensingMS.DCAuthentification credential = licenseMngHelper.AddAccount(ownerName);
            if (credential == null)
            {
                return Status.Error;
            }
            entity.LicenceExternalId = credential.ExternalId;

            Status status = Status.NoError;
            Context tempContext = null;
            // SetupDatabase sets the data kind on the entity database and returns tempContext, the
            // entity context that all later steps write into.
            status = SetupDatabase(entity, databaseType, out tempContext);
            if (status != Status.NoError)
            {
                return status;
            }

            // The owner is handled only when one is given. On a local hub, SetupOwner assigns
            // roles and grants access; on a remote infrastructure, only the user is created in the
            // entity database from the hub.
            if (owner != null)
            {
                if (!multiDBcontext.GetIsRemoteInfra().GetValueOrDefault())
                {
                    status = SetupOwner(entity, owner, multiDBcontext, tempContext);
                    if (status != Status.NoError)
                    {
                        return status;
                    }
                }
                else
                {
                    // We re responsible for creating the user on the remote side.
                    status = CreateUserFromHub(owner.UserName, tempContext);
                    if (status != Status.NoError)
                    {
                        return status;
                    }
                }
            }

            // The remaining steps run in a fixed order and return at the first failure; changes
            // made by earlier steps, such as the licensing account and database settings, stay in
            // place.
            status = SetupJaltetroPath(entity, multiDBcontext, tempContext, gedRootPath);
            if (status != Status.NoError)
            {
                return status;
            }

            status = SetupLicConnectionInfo(credential.LoginName, credential.Password, tempContext, multiDBcontext);
            if (status != Status.NoError)
            {
                return status;
            }

            status = CopyJcSrv(tempContext);
            if (status != Status.NoError)
            {
                return status;
            }

            status = SetupParent(entity, parentKey, multiDBcontext);
            if (status != Status.NoError)
            {
                return status;
            }

            status = SetupDependentUrls(entity, tempContext);
            if (status != Status.NoError)
            {
                return status;
            }

            // The entity is saved only after every earlier step succeeds, and licensing data is
            // synced after that; a sync failure is reported as plain Error, losing its specific
            // status.
            status = entity.Save();
            if (status != Status.NoError)
            {
                return status;
            }

            status = SynchLicensingData(entity, licensingData, true);
            if (status != Status.NoError)
            {
                return Status.Error;
            }

            return status;
        }

        /// <summary>
        /// A blank parentKey means there is no parent and returns NoError. The parent is loaded
        /// with the active check off; an unknown key throws inside Get, and that exception is
        /// logged and returned as Error instead of propagating.
        /// </summary>
        private static Status SetupParent(Entity entity, string parentKey, Context multiDBcontext)
        {
            if (string.IsNullOrWhiteSpace(parentKey))
            {
                return Status.NoError;
            }

            Status status = Status.NoError;

            try
            {
                entity.Parent = BTEntity.Get(parentKey, multiDBcontext, false);
            }
            catch (Exception exception)
            {
                status = Status.Error;
                Log.Error(exception);
            }

            return status;
        }

        /// <summary>
        /// Opens a host context on the entity's login database to set the data kind named by
        /// databaseType, then builds the entity context with allowUpdate true. The null second
        /// argument selects the (entity, progress, allowUpdate) overload, so the entity's own
        /// context serves as the hub context.
        /// </summary>
        private static Status SetupDatabase(Entity entity, string databaseType, out Context context)
        {
            Status status = Status.NoError;

            try
            {
                Context hostContext = BTHost.CreateContext(entity.HostId, new JCLoginDb(entity.DatabaseName, true));

                CoreModule coreModule = CoreModule.GetCoreModule(hostContext);

                coreModule.SetDataKind(databaseType);

                context = CreateContext(entity, null, true);

                // The JCCache singleton is cleared only after the context has been built
                // successfully.
                Singleton<JCCache>.Instance.ClearAll();
            }
            catch
            {
                // Any exception in these steps gives Error and a null context; the exception is
                // not logged here.
                status = Status.Error;
                context = null;
            }

            return status;
        }

        private static Status SetupLicConnectionInfo(string loginName, string password, Context context, Context multiDBcontext)
        {
            // Writes the licensing account's login and password into the entity's licensing
            // settings and clears LICCache by storing DBNull. Each failed write returns Error at
            // once, leaving earlier writes applied. The hub's service URL and product key are then
            // copied onto the entity's licensing module.
            LicensingModule multiDBLicModule = LicensingModule.GetLicensingModule(context);

            if (!multiDBLicModule.Settings.SetSettingValue("LICRegClientNo", loginName))
            {
                return Status.Error;
            }

            if (!multiDBLicModule.Settings.SetSettingValue("LICRegClientAccess", password))
            {
                return Status.Error;
            }

            if (!multiDBLicModule.Settings.SetSettingValue("LICCache", System.DBNull.Value))
            {
                return Status.Error;
            }
            
            LicensingModule hubModule = LicensingModule.GetLicensingModule(multiDBcontext);
            multiDBLicModule.LicensingSvcUrl = hubModule.LicensingSvcUrl;
            multiDBLicModule.LicensingProductKey = hubModule.LicensingProductKey;

            return Status.NoError;
        }

        private static Status SetupFileSharingUrls(Context toContext, Context fromContext)
        {
            return Status.NoError;
        }

        /// <summary>
        /// Sets the file sharing urls on the given entity using the urls of the hub.
        /// </summary>
        /// <param name="entity">The input entity.</param>
        /// <param name="toContext">The entity context.</param>
        /// <returns>Status</returns>
        public static Status SetupDependentUrls(Entity entity, Context toContext)
        {
            return Status.NoError;
        }

        /// <summary>
        /// Copies the benchmark API URL from fromContext to toContext. Both modules must
        /// initialise; a failed initialisation or a failed set returns Error.
        /// </summary>
        private static Status SetupBenchmarkAPIUrl(Context toContext, Context fromContext)
        {
            BenchmarkModule benchmarkModuleFrom = new BenchmarkModule(fromContext);

            if (!benchmarkModuleFrom.Initialize())
            {
                return Status.Error;
            }
             
            BenchmarkModule benchmarkModuleTo = new BenchmarkModule(toContext);
            if (!benchmarkModuleTo.Initialize())
            {
                return Status.Error;
            }

            if (!benchmarkModuleTo.SetBenchmarkAPIURL(benchmarkModuleFrom.GetBenchmarkAPIURL()))
            {
                return Status.Error;
            }

            return Status.NoError;
        }

        /// <summary>
        /// Sets JALTETRO doc path for the context.
        /// </summary>
        /// <param name="gedRootPath">The GED root path default to the clone template path (specific to an environment)
        /// or the clone backup path when cloning from a backup. </param>
        /// <returns></returns>
        public static Status SetupJaltetroPath(Entity entity, Context multiDBcontext, Context context, string gedRootPath = null)
        {
            // Builds the entity-specific document path from gedRootPath, or from the app
            // environment's GedRootPath when that argument is blank, combined with the entity key;
            // for example, root docs and key abc give docs/abc with the platform's separator.
            Status status = Status.NoError;

            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, nameof(SetupJaltetroPath)))
            {
                CoreModule coreModule = CoreModule.GetCoreModule(context);
                if (string.IsNullOrWhiteSpace(gedRootPath))
                {
                    gedRootPath = entity.AppEnvRef.GedRootPath;
                }
                string newPath = Path.Combine(gedRootPath, entity.Key);
                // The path is stored in the core module before the folder is created. A folder
                // creation failure is only logged, so the method returns NoError unless an earlier
                // call throws.
                coreModule.SetJCDocumentPath(newPath);

                try
                {
                    Directory.CreateDirectory(newPath);
                }
                catch (Exception exception)
                {
                    methodLogger.Error("Unable to create the document folder {0}.{1}", newPath, exception.Message);
                }
            }

            return status;
        }

        /// <summary>
        /// Copies the document jaltetro of the template to the target jaltetro path.
        /// </summary>
        /// <param name="fromJaltetroDocPath">The template document path.</param>
        /// <param name="toEntityContext">The context.</param>
        /// <returns></returns>
        public static Status RestoreEntityTemplateDocuments(string fromJaltetroDocPath, Context toEntityContext)
        {
            // Copies from the template folder into the document path already stored in the
            // entity's core module, so that path must be set on the entity context beforehand;
            // c_EntityTemplateBackup is passed as the third argument to FileHelper.Copy. Copy
            // exceptions are logged and returned as Error.
            Status status = Status.NoError;

            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "CopyJaltetroDocs"))
            {
                CoreModule coreModule = CoreModule.GetCoreModule(toEntityContext);
                var toJaltetroDocPath = coreModule.GetJCDocumentPath();
                try
                {
                    FileHelper.Copy(fromJaltetroDocPath, toJaltetroDocPath, c_EntityTemplateBackup);
                }
                catch (Exception exception)
                {
                    methodLogger.Error("Unable to copy the document folder {0} to {1}.{2}", fromJaltetroDocPath, toJaltetroDocPath, exception.Message);
                    status = Status.Error;
                }
            }

            return status;
        }

        /// <summary>
        /// Copies the source entity jaltetro doc path to the target jaltetro path.
        /// </summary>
        /// <param name="fromEntityContext">From entity.</param>
        /// <param name="toJaltetroDocPath">To jaltetro.</param>
        /// <returns></returns>
        public static Status BackupEntityTemplateDocuments(Context fromEntityContext, string toJaltetroDocPath)
        {
            // Works in the opposite direction to the restore: reads the source entity's stored
            // document path and copies it to toJaltetroDocPath, without the extra argument the
            // restore passes. Failures are logged and returned as Error.
            Status status = Status.NoError;

            using (MethodLogger methodLogger = LoggerHelper.CreateMethodLogger(Log, "CopyJaltetroDocs"))
            {
                CoreModule coreModule = CoreModule.GetCoreModule(fromEntityContext);
                var fromJaltetroDocPath = coreModule.GetJCDocumentPath();
                try
                {
                    FileHelper.Copy(fromJaltetroDocPath, toJaltetroDocPath);
                }
                catch (Exception exception)
                {
                    methodLogger.Error("Unable to copy the document folder {0} to {1}.{2}", fromJaltetroDocPath, toJaltetroDocPath, exception.Message);
                    status = Status.Error;
                }
            }

            return status;
        }

        private static Status SetupOwner(Entity entity, UserLogin owner, Context multiDBcontext, Context context)
        {            
            // Adds the owner in the entity database with the SystemAdmin role; if this fails, the
            // method stops before any change on the hub.
            Role role = BTRole.GetBySystemId(RoleSystemId.SystemAdmin, context);
            Status status = AddUser(entity, owner, new Role[] { role }, context, true);
            if (status != Status.NoError)
            {
                return status;
            }

            // On the hub, an owner with no role links yet receives the RestrictedUsers role; an
            // owner who already has links keeps them unchanged.
            Role restrictedUser = BTRole.GetBySystemId(RoleSystemId.RestrictedUsers, multiDBcontext);

            // Make sure the owner has the rights to granting access and the link to the user.
            if (!owner.RoleLinks.Any())
            {
                BTRole.AddUser(restrictedUser, owner.Id, multiDBcontext);
            }

            // OwnerId is set only on the in-memory entity, and Setup saves it later. Read-write
            // access is granted last, and its status is the result.
            entity.OwnerId = owner.Id;
            return GrantAccess(entity, owner, DataPermissionAccess.ReadWrite);
        }

        /// <summary>
        /// With no owner there is nothing to do. The login is reloaded from the given context: an
        /// owner with an actor that is not an employee has role links, actor and login deleted in
        /// that order before access is revoked. Otherwise, including when no login or actor is
        /// found, access is downgraded from read-write to read-only.
        /// </summary>
        private static Status RemoveCurrentOwner(Entity entity, Context context)
        {
            Status status = Status.NoError;
            if (entity.Owner == null)
            {
                return status;
            }

            UserLogin owner = UserLogin.Load(entity.Owner.UserName, context);
            bool isOwnerNotEmploye = owner != null && owner.Actor != null && !BTActor.IsEmploye(owner.Actor);
            if (isOwnerNotEmploye)
            {  
                // remove the owner from the entity as one of the admin roles.
                status = owner.RoleLinks.Delete();
                if (status != Status.NoError)
                {
                    return status;
                }

                // Remove the user actor property since actor will be deleted from the DB.
                status = BTActor.DeleteActor(owner.Actor, context);
                if (status != Status.NoError)
                {
                    return status;
                }

                // Delete the useless actor/user information in the entity host.
                status = owner.Delete();
                if (status != Status.NoError)
                {
                    return status;
                }


                // Remove the entity owner access ("as RW is granted at the owner level and all the admin).
                status = RevokeAccess(entity, entity.Owner);
                if (status != Status.NoError)
                {
                    return status;
                }
            }
            else
            {
                // Remove the entity owner access ("as RW is granted at the owner level and all the admin) 
                // and replace it with RO.
                status = RevokeAccess(entity, entity.Owner);
                if (status != Status.NoError)
                {
                    return status;
                }

                status = GrantAccess(entity, entity.Owner, DataPermissionAccess.ReadOnly);
            }

            return status;
        }

        /// <summary>
        /// The out flag tells the caller whether to drop the user's access as well. It is false for
        /// a blank name, true when no login with that name exists, and otherwise true only for a
        /// user with an actor who is not an employee.
        /// </summary>
        private static Status RemoveEntityOwner(string ownerName, Context context, out bool removeCurrentUserAccess)
        {
            removeCurrentUserAccess = false;
            if (string.IsNullOrWhiteSpace(ownerName))
            {
                return Status.NoError;
            }

            var user = UserLogin.Load(ownerName, context);
            if (user == null)
            {
                removeCurrentUserAccess = true;
                return Status.NoError;
            }

            Status status = Status.NoError;
            bool isOwnerNotEmploye = user != null && user.Actor != null && !BTActor.IsEmploye(user.Actor);
            removeCurrentUserAccess = isOwnerNotEmploye;
            if (isOwnerNotEmploye)
            {
                 // For such a user, role links, actor and login are deleted inside one storage
                 // transaction, stopping at the first delete that fails and returning its status.
                 status = context.Storage.Transaction(
                () =>
                {
                    Status deleteStatus = Status.NoError;
                 // remove the owner from the entity as one of the admin roles.
                 deleteStatus = user.RoleLinks.Delete();
                    if (deleteStatus != Status.NoError)
                    {
                        return deleteStatus;
                    }

                    // Remove the user actor property since actor will be deleted from the DB.
                    deleteStatus = BTActor.DeleteActor(user.Actor, context);
                    if (deleteStatus != Status.NoError)
                    {
                        return deleteStatus;
                    }

                    // Delete the useless actor/user information in the entity host.
                    deleteStatus = user.Delete();
                    if (deleteStatus != Status.NoError)
                    {
                        return deleteStatus;
                    }

                    return deleteStatus;
                }

                , true, false);

                // On ForeignKeyError, the returned status is that of saving the now-disabled
                // login, so the caller sees NoError when disabling succeeds even though nothing
                // was deleted.
                if (status == Status.ForeignKeyError)
                {
                    // In case the user(actor) has been used here and there in DB and is not 
                    // a employee.
                    user.IsEnabled = false;
                    status = user.Save();
                }
            }

            return status;
        }

        /// <summary>
        /// Checks the entities limit threshold and sends an alert if the threshold is reached.
        /// </summary>
        /// <param name="entitiesModule">The Entities Module</param>
        /// <param name="sendAlert">Indicates whether to send an alert or not.</param>
        public static void CheckEntitiesLimitThreshold(EntitiesModule entitiesModule, bool sendAlert = false)
        {
            // Computes usage as a percentage of MaxEntities; for example, 45 of 50 gives 4500 /
            // 50.0 = 90.0, which is compared with the AlertThreshold setting. Floating division
            // means a MaxEntities of zero gives infinity or NaN, and both count as the threshold
            // being reached.
            try
            {
                EntityStatistics entitiesStatistic = EntityStatistics.Get(entitiesModule);
                double entitiesPercentageRatio = (100 * entitiesStatistic.NumberOfEntities) / (double)entitiesStatistic.MaxEntities;
                bool thresholdNotReached = entitiesPercentageRatio < ((object)entitiesModule.Settings.GetSettingValue(nameof(EntityStatistics.AlertThreshold))).CastTo<double>();
                
                // An email alert is scheduled only when usage is at or above the threshold and
                // sendAlert is true; with the default false, the method computes the ratio and
                // never alerts.
                if (!thresholdNotReached &&  sendAlert)
                {
                    // Send Email alert.
                    string alertDetail = entitiesStatistic.ToString();
                    Dictionary<string, string> mailSubstitutions = new Dictionary<string, string>() { { "{ALERT_DETAIL}", alertDetail } };
                    BTJobDef.ScheduleSendAlertEmail("WarningEntitiesLimit", entitiesModule, mailSubstitutions);
                }

            }
            catch (Exception exception)
            {
                // Any exception is logged with its message and swallowed, so callers never see a
                // failure from this check.
                Log.Error("CheckEntitiesLimitThreshold method failed because of the following exception {0}", exception.Message);
            }
        }

        /// <summary>
        /// Asks the hub function multi_entities.get_ready_entity for an entity id inside a
        /// transaction, then builds that entity through EntityCreator; a failing query, a zero id
        /// or an exception yields null.
        /// </summary>
        private static Entity GetReady(Context multiDBcontext)
        {
            QueryBuilder query = multiDBcontext.Storage.CreateQueryBuilder();

            query += "SELECT multi_entities.get_ready_entity()";

            object readyEntityId = 0;
            DbStorageRef dbref = multiDBcontext.Storage.NewReference();
            try
            {
                dbref.Open(false);
                dbref.BeginTransaction();
                OBVATO.Core.DataAccess.DAEntity entityDA = new OBVATO.Core.DataAccess.DAEntity(multiDBcontext.Storage);
                Status status = entityDA.ExecuteScalar(query, out readyEntityId);
                if (status != Status.NoError || readyEntityId.CastTo<int>() == 0)
                {
                    dbref.Close();
                    return null;
                }
                dbref.EndTransaction(status);
                dbref.Close();
            }
            catch (Exception exception)
            {
                dbref.Close(exception);
                // Resetting the id to 0 after an exception makes the final check return null.
                readyEntityId = 0;
            }

            return
            readyEntityId.CastTo<int>() != 0 ?
            Singleton<EntityCreator>.Instance.Create(readyEntityId.CastTo<int>(), multiDBcontext)
            : null;
        }

        private static void RemoveLicensing(Context multiDBContext, int matterId)
        {
            // Fetches the licensing data for the given licence id under the hub's product key;
            // when data is found, it is synced back with its package list emptied, and when none
            // is found nothing is sent.
            LicensingMngtSvcHelper licenseMngHelper = new LicensingMngtSvcHelper(multiDBContext);
            LicensingModule licModule = LicensingModule.GetLicensingModule(multiDBContext);
            LicensingMS.DCLicensingData data = licenseMngHelper.GetLicensingData(licModule.LicensingProductKey, matterId);
            if (data != null)
            {
                data.Packages.Clear();
                licenseMngHelper.SyncLicensingData(data, licModule.LicensingProductKey, matterId);
            }
        }

         
        private static void DetachDependencies(Entity entity, Context multiDBContext)
        {
            // Removes the entity's permissions, clears its licensing packages using
            // LicenceExternalId, and deletes its job definitions, in that order; the method
            // returns no status.
            entity.Permissions.Delete();
            RemoveLicensing(multiDBContext, entity.LicenceExternalId);
            RemoveJobs(entity);
        }

        private static void RemoveJobs(Entity entity)
        {
            // Job definitions are matched on matter_key and scheduled ones on Key, both equal to
            // the entity key, and loaded through the entity's own context. A failed load is logged
            // and that collection is skipped, while the other is still processed.
            JobDefCollection jobDefs = new JobDefCollection(entity.Context);
            Status status = jobDefs.Load(new Criterion(ServicesEntities.JobDef, JobDefAttributes.matter_key, entity.Key), 0, 0);
            if (status == Status.NoError)
            {
                jobDefs.Delete();
            }
            else
            {
                Log.Error("Unable to load jobs for {0} for deletion.", entity.Key);
            }

            ScheduledJobDefCollection scheduledjobDefs = new ScheduledJobDefCollection(entity.Context);
            status = scheduledjobDefs.Load(new Criterion(ServicesEntities.ScheduledJobDef, ScheduledJobDefAttributes.Key, entity.Key), 0, 0);
            if (status == Status.NoError)
            {
                scheduledjobDefs.Delete();
            }
            else
            {
                Log.Error("Unable to load scheduled jobs for {0} for deletion.", entity.Key);
            }
        }

    }
}
