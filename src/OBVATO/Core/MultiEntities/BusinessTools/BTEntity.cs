/*
 * Creates, registers, clones, deletes, backs up and restores entities, where each entity is a
 * record in the multi-entity database paired with its own database on a host. Creation runs in two
 * stages: ScheduleCreation or Clone registers a placeholder, and CreateNew then builds the
 * database user and the database through the host's postgres context. Register takes an entity
 * that is already ready, can restore a template backup into it, and then runs Setup.
 * ReplaceDatabaseFromBackup renames the live database aside, restores the backup under the
 * original name and copies settings from the old database before dropping it. The user-context
 * overloads turn an entity key into a context bound to that entity's database and to one of its
 * users.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.BufferedReader;
using OBVATO.Core.DataObjects.SpecializedRea;
using OBVATO.Core.DataObjects.SpecializedRea.AdministrationBuilders;
using OBVATO.Core.Filter;
using OBVATO.Core.Interface;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Core.MultiEntities.ScheduledJobs;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.Core.Resource;
using OBVATO.Core.Schedule;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Dll.Interface;
using OBVATO.JaltetroBucket;
using OBVATO.ImportExport.ImportDataIntegration;
using OBVATO.Licensing;
using OBVATO.Licensing.BusinessTools;
using OBVATO.Licensing.LicensingSvc;
using OBVATO.Licensing.Management;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Extensions.SystemTypes;
using OBVATO.Utilities.Logging;
using OBVATO.WebApi.Client;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
	public partial class BTEntity
	{
		#region constants
		/// <summary>
		/// Key of the bucket definition that holds per-entity resource folders; CloneResources
		/// copies from it only when a definition with this key exists.
		/// </summary>
		private const string c_ResourceBucketKey = "JcRessourcePub";

		/// <summary>
		/// Folder name joined under the app environment's ConfigRootPath; Register only accepts
		/// template backups that resolve inside it.
		/// </summary>
		public const string c_DBTemplateBackup = "db_templates";
		public const string c_EntityTemplateBackup = "entity_template.backup";
		public const string c_GedToDelete = "_ToDelete";

		public const string c_ExternalUserId = "APIExternalUserId";
		public const string c_SSOExternalUserId = "SSOExternalUserId";
		#endregion
        #region instance variables
		private static Logger m_logger;
		#endregion
        #region accessors
		#endregion
        #region methods

		#region public static
		/// <summary>
		/// Schedule the creation of a new entity
		/// </summary>
		/// <param name="multiDBcontext"></param>
		/// <returns></returns>
		public static Status ScheduleCreation(Context multiDBcontext)
		{
			// Returns a status instead of throwing, so a null context yields InvalidParameters
			// before any logging scope opens.
			if (!Preconditions.Create().
					Requires(multiDBcontext != null, "context is not defined!").
					CheckNoThrowException())
			{
				return Status.InvalidParameters;
			}
			var result = Status.NoError;
			using (LoggerHelper.CreateMethodLogger(BusinessTools.BTEntity.Log, "ScheduleCreation"))
			{
				// The placeholder is registered with an empty name, and the scheduled job is
				// expected to finish the creation later; a failed Register stops before any job is
				// scheduled.
				var entity = new OBVATO.Core.DataObjects.Entity(multiDBcontext);
				entity.Name = string.Empty;
				result = entity.Register();
				if (result != Status.NoError)
					return result;
				result = BTJobDef.ScheduleEntityCreationJob(entity, multiDBcontext);
			}
			return result;
		}
		/// <summary>
		/// Register de new entity
		/// </summary>
		/// <param name="registerInfo"></param>
		/// <param name="licensingData"></param>
		/// <param name="multiDBcontext"></param>
		/// <returns></returns>
		/// <exception cref="RegisterEntityInvalidInfoException"></exception>
		/// <exception cref="RegisterEntityNoMoreEntityException"></exception>
		/// <exception cref="RegisterEntityDBSetupException"></exception>
		public static Entity Register(EntityRegisterInfo registerInfo, DCLicensingData licensingData, Context multiDBcontext)
		{
			// Unlike the status-returning methods, this method validates with Check rather than
			// CheckNoThrowException, matching its documented exception-based contract.
			Preconditions.Create().
				Requires(registerInfo != null, "registerInfo is not defined!").
				Requires(licensingData != null, "licensingData is not defined!").
				Requires(multiDBcontext != null, "context is not defined!").
				Check();

			Entity entity = null;
			using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Register"))
			{
				if (!registerInfo.IsValid())
					throw new RegisterEntityInvalidInfoException();

				// Takes an entity that is already prepared in the ready state instead of creating
				// one; a null result means none is left, which is reported as
				// RegisterEntityNoMoreEntityException.
				entity = BTEntity.GetReady(multiDBcontext);
				if (entity == null)
					throw new RegisterEntityNoMoreEntityException();

				entity.AppEnvRef = BusinessTools.BTAppEnvironment.GetByKey(registerInfo.AppEnvironmentKey, multiDBcontext);
				if (entity.AppEnvRef == null)
				{
					Log.Error("{0} unknown app environment key.", registerInfo.AppEnvironmentKey);
					throw new RegisterEntityInvalidInfoException();
				}

				// A template restore happens only when a name is supplied. A name that escapes the
				// template folder is rejected, but a valid name whose file is missing only logs a
				// warning and registration continues on the existing database.
				if (!string.IsNullOrWhiteSpace(registerInfo.TemplateBackupName))
				{
					var templateFolder = System.IO.Path.Combine(entity.AppEnvRef.ConfigRootPath, c_DBTemplateBackup);
					var templatePath = System.IO.Path.Combine(templateFolder, registerInfo.TemplateBackupName);
					if (!IsPathInsideTemplateFolder(templateFolder, templatePath))
					{
						Log.Error("{0} is not a valid template backup name.", registerInfo.TemplateBackupName);
						throw new RegisterEntityInvalidInfoException();
					}
					if (!File.Exists(templatePath))
						ml.Warn("{0} does not exists", templatePath);
					else
					{
						// The restore writes into the database name of the ready entity, so it
						// must run before Setup configures that database.
						if (!Restore(templatePath, entity.DatabaseName, multiDBcontext))
							throw new RegisterEntityDBSetupException();
					}
				}

				entity.Name = registerInfo.EntityName;
				entity.IsActive = true;
				// The account is looked up by the registration email in the multi-entity context
				// and passed to Setup as the owner. Any non-NoError status becomes
				// RegisterEntityDBSetupException, after the name and IsActive have already been
				// set on the object.
				var status = Setup(entity, licensingData, BTAccount.Get(registerInfo.Email, multiDBcontext), multiDBcontext, registerInfo.DatabaseType, registerInfo.ParentEntityKey);
				if (status != Status.NoError)
					throw new RegisterEntityDBSetupException();

			}
			return entity;
		}

		/// <summary>
		/// Resolves both paths to absolute form and checks for a prefix. Example: folder
		/// "/cfg/db_templates" and name "../other.backup" give "/cfg/other.backup", which does not
		/// start with "/cfg/db_templates/", so the method returns false.
		/// </summary>
		private static bool IsPathInsideTemplateFolder(string folder, string path)
		{
			// The single trailing separator keeps a sibling such as "/cfg/db_templates2/x" from
			// passing the prefix test, and trimming first avoids a doubled separator when the
			// folder already ends with one.
			var fullFolder = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			var fullPath = Path.GetFullPath(path);
			// The comparison ignores case, so "/CFG/DB_TEMPLATES/a" is accepted for the folder
			// "/cfg/db_templates".
			return fullPath.StartsWith(fullFolder, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Creation a new entity
		/// </summary>
		/// <param name="entity"></param>
		/// <param name="templateName"></param>
		/// <param name="state"></param>
		/// <returns></returns>
		public static Status CreateNew(Entity entity, string templateName, EntityState state = EntityState.Ready)
		{
			// The second requirement repeats the null check on entity so that reading entity.Host
			// cannot throw when entity itself is null.
			if (!Preconditions.Create().
					Requires(entity != null, "entity is not defined!").
					Requires(entity != null && entity.Host != null, "host is not defined!").
					CheckNoThrowException())
			{
				return Status.InvalidParameters;
			}

			var result = Status.NoError;
			using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "CreateNew"))
			{
				try
				{
					// A database name is generated only when none is set; Clone sets the name
					// beforehand, so for a clone this block is skipped.
					if (string.IsNullOrWhiteSpace(entity.DatabaseName))
					{
						entity.SetDatabaseName();
						SetNewDBinfo(entity);
					}
					// An entity without its own AsUser inherits the host's. IsValid is checked
					// only after these defaults are filled in.
					if (string.IsNullOrWhiteSpace(entity.AsUser))
						entity.AsUser = entity.Host.AsUser;
					if (!entity.IsValid())
						return Status.InvalidParameters; //error

					// Works through the host's postgres database because the entity database does
					// not exist yet. The database user is created before the database, and either
					// failure returns ErrorError before anything is saved.
					var ctxtPostgres = BTHost.CreateContext(entity.HostId, "postgres");
					if (!CreateDbUser(entity, ctxtPostgres))
						return Status.ErrorError;

					// When templateName is set, the new database is created from that existing
					// database; Clone passes the source entity's database name here.
					if (!CreateDatabase(entity.DatabaseName, templateName, ctxtPostgres))
						return Status.ErrorError;

					entity.EntityState = state;

					// The host's entity count is incremented and synchronized only after the
					// entity saves successfully. If Save fails, the database that was just created
					// remains and the method returns the failing status.
					result = entity.Save();
					if (result == Status.NoError)
					{
						entity.Host.NumEntities++;
						entity.Host.Save();
						InfraSynchHelper.Synchronize(entity.Host, true);
					}
				}
				catch (Exception e)
				{
					ml.Error(e.Message);
					result = Status.ErrorError;
				}
			}
			return result;
		}
		/// <summary>
		/// Delete an entity from the system.
		/// </summary>
		/// <param name="entityKey"></param>
		/// <param name="multiDBContext"></param>
		/// <param name="detachDependencies"></param>
		/// <param name="deleteChildren"></param>
		/// <returns></returns>
		public static bool Delete(string entityKey, Context multiDBContext, bool detachDependencies = true, bool deleteChildren = true)
		{
			if (!Preconditions.Create().
					Requires(multiDBContext != null, "multiDBContext is not defined!").
					Requires(!string.IsNullOrWhiteSpace(entityKey), "entityKey is not defined!").
					CheckNoThrowException())
			{
				return false;
			}

			var result = false;
			using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Delete"))
			{
				try
				{
					// Loads the entity by key and, unless it is itself a JurisZone entity, also
					// loads its companion JurisZone entity before any deletion happens.
					var entity = Get(entityKey, multiDBContext, false);
					Entity jzEntity = null;
					if (entity.EntityType != EntityType.JurisZone)
						jzEntity = BusinessTools.BTEntity.GetJurisZoneEntity(entityKey, multiDBContext);
					// The companion is deleted only when the main deletion succeeded, and always
					// with deleteChildren false. Its own result does not affect the returned
					// value.
					result = Delete(entity, detachDependencies, deleteChildren);
					if (result && jzEntity != null)
						Delete(jzEntity, detachDependencies, false);
				}
				catch (Exception e)
				{
					ml.Error(e.Message);
					result = false;
				}
			}
			return result;
		}
		/// <summary>
		/// Clone an existing entity
		/// </summary>
		/// <param name="cloneEntityParams"></param>
		/// <param name="multiDBContext"></param>
		/// <returns></returns>
		public static Tuple<bool, string> Clone(CloneEntityJobParams cloneEntityParams, Context multiDBContext)
		{
			// The third requirement repeats the null check so that IsValid is not called on a null
			// parameter object.
			if (!Preconditions.Create().
					Requires(multiDBContext != null, "multiDBContext is not defined!").
					Requires(cloneEntityParams != null, "cloneEntityParams is not defined!").
					Requires(cloneEntityParams != null && cloneEntityParams.IsValid(), "cloneEntityParams is not valid!").
					CheckNoThrowException())
			{
				return new Tuple<bool, string>(false, "Invalid arguments");
			}

			var result = false;
			
			// Holds the new entity's key on success; in the catch block it carries the exception
			// message instead, so the second tuple item depends on the first.
			var entityKey = string.Empty;
			using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Clone"))
			{
				try
				{
					var entity = Get(cloneEntityParams.EntityKey, multiDBContext, false);
					Entity newEntity = null;
					Status status = Status.NoError;
					// On remote infrastructure the new entity is first initialized on the hub
					// through the web API, with the source entity's id given as the clone origin.
					// Otherwise a local placeholder copies the host, app environment and edition
					// of the source.
					if (multiDBContext.GetIsRemoteInfra() == true)
					{
						using(var api = GetHubWebClient(multiDBContext))
						{
							if (api == null)
								return new Tuple<bool, string>(false, "Unable to intialize the new entity on the hub.");

							var newEntityModel = ATEntityForServices.InitializeNewEntity(api,
								new InitializeEntityForm
								{
									AppEnvKey = entity.AppEnvRef.AppEnvKey,
									EditionId = entity.EditionId,
									HostId = entity.HostId,
									Name = cloneEntityParams.Name,
									CloneFromEntityId = entity.Id,
									ServiceApiKey = ApiKeyHelpers.GetJCServiceApiKey()
								});

							if (newEntityModel == null)
								return new Tuple<bool, string>(false, "Unable to intialize the new entity on the hub.");

							// The hub model becomes a local entity record, and AsUser is copied
							// afterwards from the source entity.
							newEntity = InfraSynchHelper.CreateEntity(newEntityModel, multiDBContext);
							newEntity.AsUser = entity.AsUser;
						}

					}
					else
					{
						newEntity = new Entity(multiDBContext);
						newEntity.Name = string.Empty;
						newEntity.HostId = entity.HostId;
						newEntity.AppEnvId = entity.AppEnvId;
						newEntity.EditionId = entity.EditionId;
						newEntity.AsUser = entity.AsUser;

					}

					// Register, database naming and SetNewDBinfo run before CreateNew so that the
					// database is created under the new entity's name. CreateNew with the source
					// database name as template copies the data, and the state is set to Assigned
					// instead of Ready.
					status = newEntity.Register();
					if (status != Status.NoError)
						return new Tuple<bool, string>(false, "Unable to register the new entity.");

					if (!newEntity.SetDatabaseName())
						return new Tuple<bool, string>(false, "Unable to set database name for the new entity.");

					SetNewDBinfo(newEntity);
					status = CreateNew(newEntity, entity.DatabaseName, EntityState.Assigned);
					if (status != Status.NoError)
						return new Tuple<bool, string>(false, "Unable to clone the database.");

					
					// The document path is read from the source entity's core module and reduced
					// to its parent directory, then passed to Setup for the new entity.
					var jcCoreModule = GetCoreModule(entity);
					var entityDocPath = Path.GetDirectoryName(jcCoreModule.GetJCDocumentPath());

					newEntity.Name = cloneEntityParams.Name;
					newEntity.IsActive = true;


					// The source's licensing data is loaded and SetupEdition runs on it before
					// Setup. On remote infrastructure no owner is passed, while locally the
					// source's owner is reused.
					var licences = GetLicensingData(entity, false);
					SetupEdition(licences, entity);


					status = Setup(newEntity, licences,
									(multiDBContext.GetIsRemoteInfra() == true ? null : entity.Owner), multiDBContext, GetDatabaseKind(entity), entity.Parent?.Key, entityDocPath);
					
					if (status != Status.NoError)
						return new Tuple<bool, string>(false, "Unable to setup the new entity.");

					// Start and End are overwritten only when the parameters carry values;
					// otherwise the values from Setup stay.
					if (cloneEntityParams.Start != null)
						newEntity.Start = cloneEntityParams.Start;

					if (cloneEntityParams.End != null)
						newEntity.End = cloneEntityParams.End;

					// A note is added only when a reason is given. Save runs only if something
					// marked the entity dirty, which covers the dates, the note and the name set
					// earlier.
					if (!string.IsNullOrWhiteSpace(cloneEntityParams.ReasonForCloning))
					{
						newEntity.Notes.Add(new Core.DataObjects.Note(newEntity, multiDBContext)
						{
							Date = DateTime.Now,
							Value = GetCloneNoteMessage(entity, cloneEntityParams)
						});
					}
					if (newEntity.IsDirty)
						newEntity.Save();

					// The document store (GED), the resource bucket and the infrastructure sync
					// run in that order after the database is in place. A failure at any step
					// returns false, but the new entity and its database are kept.
					if (CloneGED(entity, newEntity, cloneEntityParams.CloneGED) != Status.NoError)
						return new Tuple<bool, string>(false, "An error occured while cloning the GED.");

					if (CloneResources(entity, newEntity) != Status.NoError)
						return new Tuple<bool, string>(false, "An error occured while cloning the resource.");

					if (InfraSynchHelper.Synchronize(newEntity, true) != Status.NoError)
						return new Tuple<bool, string>(false, "An error occured while synchronizing entity to other infra.");

					result = true;
					entityKey = newEntity.Key ?? "";
				}
				catch (Exception e)
				{
					ml.Error(e.Message);
					result = false;
					entityKey = e.Message;
				}
			}
			return new Tuple<bool, string>(result, entityKey);
		}

		private static string GetCloneNoteMessage(OBVATO.Core.DataObjects.Entity entity, CloneEntityJobParams cloneEntityParams)
		{
			// Only a language code equal to "fr", ignoring case, gives the French text; every
			// other code gives English. Example: CloneGED true with "FR" produces "avec", and with
			// "en" produces "with".
			string cloneGedMessage = null;
			if (cloneEntityParams.UserLanguageCode.Equals("fr", StringComparison.InvariantCultureIgnoreCase))
			{
				cloneGedMessage = cloneEntityParams.CloneGED ? "avec" : "sans";
				// InternalName is used when it is set, with Name as the fallback, and a missing
				// reason is replaced by an empty string.
				return $"Clone de {entity.InternalName.Coalesce(entity.Name)} {cloneGedMessage} la GED effectué par {cloneEntityParams.Email} pour : {cloneEntityParams.ReasonForCloning.Coalesce("")}.";
			}

			cloneGedMessage = cloneEntityParams.CloneGED ? "with" : "without";
			return $"Clone from {entity.InternalName.Coalesce(entity.Name)} {cloneGedMessage} GED done by {cloneEntityParams.Email} for : {cloneEntityParams.ReasonForCloning.Coalesce("")}.";
		}

		private static Status CloneResources(OBVATO.Core.DataObjects.Entity entity, OBVATO.Core.DataObjects.Entity newEntity)
		{
			var result = Status.NoError;
			BucketDefinitions definitions = Singleton<BucketDefinitionsManager>.Instance.Get();
			// A missing bucket configuration, or one without the resource key, counts as success,
			// because there is nothing to copy.
			if (definitions == null || !definitions.Definitions.Any(x => x.Key == c_ResourceBucketKey))
				return result;

			// Reads the definitions a second time to index by the resource key; the Any check
			// above ensures the key is present.
			IBucket bucket = Singleton<BucketFactories>.Instance.Create(Singleton<BucketDefinitionsManager>.Instance.Get()[c_ResourceBucketKey]);
			// A source entity without a resource directory is also treated as success. Only a
			// failed copy returns ErrorError.
			if (bucket == null || !bucket.DirectoryExists(entity.Key))
				return result;

			// The directories are named by entity key, so the whole tree under the source key is
			// copied under the new key.
			if (!bucket.CopyDirectory(entity.Key, newEntity.Key))
				result = Status.ErrorError;

			return result;
		}



		/// <summary>
		/// Replace the database of entity from a backup
		/// </summary>
		/// <param name="entityKey"></param>
		/// <param name="backup"></param>
		/// <param name="multiDBContext"></param>
		/// <returns></returns>
		public static Status ReplaceDatabaseFromBackup(string entityKey, string backup, Context multiDBContext)
		{
			if (!Preconditions.Create().
					Requires(!string.IsNullOrWhiteSpace(entityKey), "entity key is not defined!").
					Requires(multiDBContext != null, "multiDBContext is not defined!").
					CheckNoThrowException())
			{
				return Status.InvalidParameters;
			}

			// Resolves the key to an entity and delegates to the overload below, which does all
			// validation of the backup file.
			var entity = Get(entityKey, multiDBContext, false);
			return BTEntity.ReplaceDatabaseFromBackup(entity, backup);
		}

		public static Status ReplaceDatabaseFromBackup(OBVATO.Core.DataObjects.Entity entity, string backup)
		{
			if (!Preconditions.Create().
					Requires(!string.IsNullOrWhiteSpace(backup), "backup is not defined!").
					Requires(File.Exists(backup), "backup file does not exists!").
 					Requires(entity != null, "entity is not defined!").
					CheckNoThrowException())
			{
				return Status.InvalidParameters;
			}

			Status result = Status.NoError;
			using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "ReplaceDatabaseFromBackup"))
			{
				try
				{
					// The entity is deactivated, saved and synchronized before the database swap,
					// so other infrastructure sees it as inactive while its database is missing or
					// incomplete.
					entity.IsActive = false;
					result = entity.Save();
					if (result != Status.NoError)
						return result;

					InfraSynchHelper.Synchronize(entity, true);

					var ctxtPostgres = BTHost.CreateContext(entity.HostId, "postgres");
					//rename entity database
					var newDbName = entity.DatabaseName + "_toreplace";
					// The live database is renamed with a "_toreplace" suffix, for example "e1"
					// becomes "e1_toreplace". If the rename fails, the entity is reactivated and
					// the rename status is returned.
					result = ctxtPostgres.Storage.RenameDatabase(entity.DatabaseName, newDbName, 12);
					if (result != Status.NoError)
					{
						entity.IsActive = true;
						entity.Save();
						InfraSynchHelper.Synchronize(entity, true);
						return result;
					}

					//create new database
					if (!CreateDatabase(entity.DatabaseName, null, ctxtPostgres))
					{
						//rename database to previous name
						ctxtPostgres.Storage.RenameDatabase(newDbName, entity.DatabaseName, 12);
						entity.IsActive = true;
						entity.Save();
						InfraSynchHelper.Synchronize(entity, true);
						return Status.ErrorError;
					}

					//restore backup to new database  
					if (!Restore(backup, entity.DatabaseName, ctxtPostgres))
					{
						//drop new database
						DeleteDatabase(entity.DatabaseName, ctxtPostgres, 12);
						//rename database to previous name
						ctxtPostgres.Storage.RenameDatabase(newDbName, entity.DatabaseName, 12);
						entity.IsActive = true;
						entity.Save();
						InfraSynchHelper.Synchronize(entity, true);
						return Status.ErrorError;
					}

					// Two contexts are built: one on the restored database, and one on the renamed
					// original database that uses the host's credentials. Settings are copied from
					// the second to the first.
					var context = CreateContext(entity, null, true);
					var hostInfo = GetHostBDInfo(entity);
					var oldContext = ContextHelper.CreateContext(hostInfo.DbUserName, hostInfo.DbUserPassword
						, hostInfo.AsUser, hostInfo.Address, hostInfo.Port, new JCLoginDb(newDbName));
					var licModuleOld = LicensingModule.GetLicensingModule(oldContext);
					var licModuleNew = LicensingModule.GetLicensingModule(context);

					var skipRegClientIdValidation = false;
					// A missing app setting falls back to "false", and a value that cannot be
					// parsed also leaves the flag false, so the client-number check stays on
					// unless the setting is explicitly true.
					bool.TryParse(ConfigurationManager.AppSettings["SkipRegClientNoValidationOnDatabaseUpload"] ?? "false", out skipRegClientIdValidation);

					// The backup is accepted only when its licensing RegClientNo matches the
					// replaced database's. A mismatch rolls back as in the restore failure but
					// returns InvalidParameters.
					if (!skipRegClientIdValidation && licModuleOld.RegClientNo != licModuleNew.RegClientNo)
					{
						//drop new database
						DeleteDatabase(entity.DatabaseName, ctxtPostgres, 12);
						//rename database to previous name
						ctxtPostgres.Storage.RenameDatabase(newDbName, entity.DatabaseName, 12);

						entity.IsActive = true;
						result = entity.Save();
						InfraSynchHelper.Synchronize(entity, true);
						return Status.InvalidParameters;
					}


					// The owner is set up again in the restored database only on local
					// infrastructure and only when the entity has an owner.
					if (entity.Context.GetIsRemoteInfra() != true && entity.Owner != null)
					{
						result = SetupOwner(entity, entity.Owner, entity.Context, context);
						if (result != Status.NoError)
						{
							return result;
						}
					}

					// The licensing connection, the what's-new URL, the document path, the core
					// help, the file-sharing and benchmark URLs, and the bucket intervals are all
					// taken from the old database. An early return from here on leaves the entity
					// inactive and the old database under its suffixed name.
					result = SetupLicConnectionInfo(licModuleOld.RegClientNo, licModuleOld.RegClientAccess, context, entity.Context);
					if (result != Status.NoError)
					{
						ml.Error("Unable to set lic info!");
						return result;
					}

					licModuleNew.WhatsNewJEWebURL = licModuleOld.WhatsNewJEWebURL;

					var coreModuleOld = CoreModule.GetCoreModule(oldContext);
					var coreModuleNew = CoreModule.GetCoreModule(context);
					if (!coreModuleNew.SetJCDocumentPath(coreModuleOld.GetJCDocumentPath()))
					{
						ml.Error("Unable to set path to the GED!");
						return Status.ErrorError;
					}
					if (!coreModuleNew.SetCoreHelp(coreModuleOld.GetCoreHelp()))
					{
						ml.Error("Unable to set Core help!");
						return Status.ErrorError;
					}

					result = SetupFileSharingUrls(context, oldContext);
					if (result != Status.NoError)
					{
						return result;
					}

					result = SetupBenchmarkAPIUrl(context, oldContext);
					if (result != Status.NoError)
					{
						return result;
					}

					
					//Finalize upload of a new database
					BucketsInverals intervals = null;
					// When the old database has no bucket module, intervals stays null and that
					// null is still passed to the new module's SetIntervals.
					var bucketModuleOld = OBVATO.JaltetroBucket.BucketsModule.GetModule(oldContext);
					if (bucketModuleOld != null)
					{
						intervals = bucketModuleOld.GetIntervals();
					}

					var bucketModuleNew = OBVATO.JaltetroBucket.BucketsModule.GetModule(context);
					if (bucketModuleNew != null)
					{
						bucketModuleNew.SetIntervals(intervals);
					}


					// The entity is reactivated and synchronized first, and only after that is the
					// old database dropped. A failed save returns before the drop, so the suffixed
					// copy remains.
					entity.IsActive = true;
					result = entity.Save();
					if (result != Status.NoError)
					{
						return result;
					}
					InfraSynchHelper.Synchronize(entity, true);

					DeleteDatabase(newDbName, ctxtPostgres, 12);
				}
				catch (Exception e)
				{
					ml.Error(e.Message);
					result = Status.ErrorError;
				}
			}
			return result;
		}

		public static Status Backup(string entityKey, string fileName, Context multiDBContext)
		{
			if (!Preconditions.Create().
					Requires(!string.IsNullOrWhiteSpace(entityKey), "entity key is not defined!").
					Requires(!string.IsNullOrWhiteSpace(fileName), "the file name of the backup is not defined!").
					Requires(multiDBContext != null, "multiDBContext is not defined!").
					CheckNoThrowException())
			{
				return Status.InvalidParameters;
			}

			// Resolves the key to an entity and delegates; the overload below checks the file name
			// and the entity again.
			var entity = Get(entityKey, multiDBContext, false);
			return Backup(entity, fileName);
		}

		public static Status Backup(OBVATO.Core.DataObjects.Entity entity, string fileName)
		{
			if (!Preconditions.Create().
						Requires(!string.IsNullOrWhiteSpace(fileName), "fileName is not defined!").
						Requires(entity != null, "entity is not defined!").
						CheckNoThrowException())
			{
				return Status.InvalidParameters;
			}

			// Backs up the entity's database through its own context and host id, and maps the
			// boolean result to NoError or ErrorError.
			return DoBackup(fileName, entity.DatabaseName, entity.Context, entity.HostId) ? Status.NoError : Status.ErrorError;
		}
		/// <summary>
		/// Check wether an entity already exist.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="attribute"></param>
		/// <param name="multiDBcontext"></param>
		/// <returns></returns>
		public static bool AlreadyExists(string name, EntityAttributes attribute, Context multiDBcontext)
		{
			Preconditions.Create().
				Requires(multiDBcontext != null, "multiDBcontext is not defined!").
				Check();

			var entities = new EntityCollection(multiDBcontext);
			// Keys are matched exactly with Is, and every other attribute uses Ilike, a
			// case-insensitive pattern match. The result is true when at least one entity matches.
			var op = attribute == EntityAttributes.Key ? Criterion.Operators.Is : Criterion.Operators.Ilike;
			return entities.QueryCount(new Criterion(MultiEntitiesEnum.Entity, attribute, name, op)) > 0 ? true : false;
		}
		/// <summary>
		/// Create a user context from an entity
		/// </summary>
		/// <param name="entityKey"></param>
		/// <param name="multiDBcontext"></param>
		/// <param name="dbDescriptorCreator"></param>
		/// <returns></returns>
		public static Context CreateContext(string entityKey, Context multiDBcontext, ContextHelper.CreateDbDescriptorFunc dbDescriptorCreator = null)
		{
			Preconditions.Create().
				Requires(multiDBcontext != null, "context is not defined!").
				Requires(!string.IsNullOrWhiteSpace(entityKey), "entityKey is not defined!").
				Check();

			// The entity is fetched with true as the third argument, unlike the delete, clone and
			// backup paths, and the context is built with no progress reporter.
			var entity = Get(entityKey, multiDBcontext, true);
			return CreateContext(entity, null, false, dbDescriptorCreator);
		}

		/// <summary>
		/// Create a context for a user of an entity, target the database of the entity
		/// </summary>
		/// <param name="userName"></param>
		/// <param name="entityKey"></param>
		/// <param name="multiDBContext"></param>
		/// <param name="clientKey"></param>
		/// <param name="appKey"></param>
		/// <param name="progress"></param>
		/// <returns></returns>
		public static Context CreateContext(string userName, string entityKey, Context multiDBContext, string clientKey = "default", string appKey = "", IJCProgress progress = null)
		{
			Preconditions.Create().
				Requires(multiDBContext != null, "multiDBcontext is not defined!").
				Requires(!string.IsNullOrWhiteSpace(entityKey), "entityName is not defined!").
				Requires(!string.IsNullOrWhiteSpace(userName), "userName is not defined!").
				Check();

			// The checks run in order: the account must be enabled, the external login systems
			// must accept it, and a web login seat must be granted. Each failure throws a distinct
			// exception, and login and user code are set on the context before the external check.
			var entity = Get(entityKey, multiDBContext, true);
			var result = CreateContext(entity, progress, false);
			var user = BusinessTools.BTAccount.Get(userName, result);
			if (!user.IsEnabled)
				throw new UnknownUserException();

			result.CurrentLoginId = user.Id;
			result.CurrentUserCode = user.UserCode;

			//check external logins
			var externalUserValidState = user.IsUserValidInOtherSystem();
			if (!externalUserValidState.Item1)
				throw new ExternalServiceException(externalUserValidState.Item2);

			var loginState = OBVATO.Licensing.BTLicensing.RegisterLoginWeb(user, clientKey, appKey);
			if (!loginState.IsActive)
				throw new MaxConnectedUserReachedException(loginState.Error);
			
			// Saves and synchronizes the entity only when AdjustLifetime reports a change, so a
			// normal login writes nothing to the entity record.
			if (AdjustLifetime(entity))
			{
				entity.Save();
				InfraSynchHelper.Synchronize(entity, true);
			}

			// Profile ids come from the user's roles with the RestrictedUsers system id, read
			// through the new entity context.
			result.CurrentProfileIds = OBVATO.Core.BusinessTools.BTRole.GetRoleIdsFromUserId(user.Id, RoleSystemId.RestrictedUsers, result);
			return result;
		}

		/// <summary>
		/// Binds a user to an existing entity context the same way the CreateContext overload does,
		/// but without the enabled check, the external login check, the license seat registration
		/// or the lifetime adjustment.
		/// </summary>
		public static void SetEntityContextUser(string userName, Context entityContext)
		{
			var user = BusinessTools.BTAccount.Get(userName, entityContext);
			entityContext.CurrentLoginId = user.Id;
			entityContext.CurrentUserCode = user.UserCode;

			entityContext.CurrentProfileIds = OBVATO.Core.BusinessTools.BTRole.GetRoleIdsFromUserId(user.Id, RoleSystemId.RestrictedUsers, entityContext);
		}

		/// <summary>
		/// get user login from an entity
		/// </summary>
		/// <param name="entityName"></param>
		/// <param name="loginName"></param>
		/// <param name="multiDBcontext"></param>
		/// <returns></returns>
		public static UserLogin GetUserLogin(string entityName, string loginName, Context multiDBcontext)
		{
			Preconditions.Create().
				Requires(multiDBcontext != null, "context is not defined!").
				Requires(!string.IsNullOrWhiteSpace(entityName), "entityName is not defined!").
				Requires(!string.IsNullOrWhiteSpace(loginName), "loginName is not defined!").
				Check();

			// Resolves the entity name as an entity key and looks the login up in that entity.
			var entity = Get(entityName, multiDBcontext, false);
			return GetUserLogin(entity, loginName);
		}

		/// <summary>
		/// Activate an entity
		/// </summary>
		/// <param name="entityKey"></param>
		/// <param name="loginName"></param>
		/// <param name="multiDBcontext"></param>
		/// <returns></returns>
		public static bool Activate(string entityKey, string loginName, Context multiDBcontext)
		{
			Preconditions.Create().
				Requires(multiDBcontext != null, "context is not defined!").
				Requires(!string.IsNullOrWhiteSpace(entityKey), "entityKey is not defined!").
				Requires(!string.IsNullOrWhiteSpace(loginName), "loginName is not defined!").
				Check();

			var result = Status.NoError;
			using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Activate"))
			{
				try
				{
					var entity = Get(entityKey, multiDBcontext, false);
					var jcUser = BusinessTools.BTAccount.Get(loginName, multiDBcontext);
					// Activation requires two checks: the account in the multi-entity database
					// must be the entity's owner, and a login with the same name must exist inside
					// the entity's database. Either failure returns false without saving.
					if (jcUser.Id != entity.OwnerId)
					{
						ml.Error("Cannot activate the entity because the user is not the owner.");
						return false;
					}
					var user = BusinessTools.BTEntity.GetUserLogin(entity, loginName);
					if (user == null)
					{
						ml.Error("Cannot activate the entity because the user does not exist in the entity's database.");
						return false;
					}
					entity.IsActive = true;
					result = entity.Save();
				}
				catch (Exception e)
				{
					ml.Error(e.Message);
					result = Status.ErrorError;
				}
			}
			// Exceptions are logged and turned into ErrorError, so callers only see false.
			return (result == Status.NoError);
		}
		/// <summary>
		/// Get all the entities that are public and active
		/// </summary>
		/// <param name="multiDBcontext"></param>
		/// <returns></returns>
		public static IEnumerable<Entity> GetPublicEntities(Context multiDBcontext)
		{
			Preconditions.Create().
				Requires(multiDBcontext != null, "context is not defined!").
				Check();

			var result = new EntityCollection(multiDBcontext);
			// Filters on the IsPublic attribute alone, and the collection is copied into an array
			// so the returned sequence does not depend on the collection.
			result.Load(new Criterion(MultiEntitiesEnum.Entity,
				EntityAttributes.IsPublic,
				true,
				Criterion.Operators.Is), 0, 0);
			return result.ToArray();
		}
		#endregion

		#endregion
	}
}
