/*
 * Part of the BTEntity class that manages an entity's licensing data, its document store (GED) and
 * buckets, PostgreSQL backup and restore, full deletion, and entity report queries. Backup and
 * restore start pg_dump or pg_restore as external processes. Their file and database arguments are
 * quoted with QuoteArgument, and the connection settings go in PG* environment variables. Deletion
 * starts at Delete, which recurses through DeleteChildren before it removes documents, resources,
 * the database, the database user and the entity record. Most helpers create their own Context,
 * either on the entity's host or under the host's "postgres" login, and all logging goes through
 * the lazily created Log property.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using OBVATO.AuthenticationApi.Client;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Interface;
using OBVATO.Core.MultiEntities.DCs;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Core.Utils;
using OBVATO.JaltetroBucket;
using OBVATO.ImportExport.DataObjects;
using OBVATO.Licensing;
using OBVATO.Licensing.LicensingSvc;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities.Invocation;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.MultiEntities.BusinessTools
{
    public partial class BTEntity
    {
        #region Requests

        /// <summary>
        /// Pushes the licensing data of an entity to the licensing service, using only Packages[0],
        /// so at least one package is required. When forceRefresh is set, it then reloads the
        /// licensing module from the server. It returns Error only when the sync call itself fails.
        /// A null refresh context just skips the refresh and still gives Ok.
        /// </summary>
        static Status SynchLicensingData(Entity entity, DCLicensingData licensingData, bool forceRefresh = true)
        {
            var licensingMngtSvcHelper = new LicensingMngtSvcHelper(entity.Context);
            var licenseCtx = LicensingModule.GetLicensingModule(entity.Context);
            var licPackage = licensingData.Packages[0];

            // Zero-count items are dropped before sending. For example, items A=3 and B=0 are sent
            // as A=3 only, which undoes the zero placeholders that GetLicensingData adds.
            licPackage.Data = licPackage.Data.Where(x => x.Count != 0).ToList();
            if (string.IsNullOrEmpty(licPackage.PackageType)) licPackage.PackageType = "Rent";
            licPackage.Start = DateTime.Now;
            // An unset expiration, default(DateTime), becomes 2099-01-01. A start date is always
            // overwritten with the current time.
            if (licPackage.Expiration == default(DateTime)) licPackage.Expiration = DateTime.Parse("2099-01-01");

            if (!licensingMngtSvcHelper.SyncLicensingData(licensingData, licenseCtx.LicensingProductKey, entity.LicenceExternalId)) return Status.Error;
            if (forceRefresh)
            {
                // The refresh runs on a separate context built for the entity rather than on
                // entity.Context, which was used for the sync.
                var ctxLuk = CreateContext(entity, null, true);
                if (ctxLuk != null)
                {
                    var luk = LicensingModule.GetLicensingModule(ctxLuk);
                    luk.ForceRefreshFromServer();
                }
            }

            return Status.Ok;
        }

        /// <summary>
        /// Reads the entity's licensing data and throws GetLicensingException when the service
        /// returns null. With fillOtherItems, the first package is completed with every known item
        /// code at Count 0. For example, codes {A,B,C} and a package holding A=2 give A=2, B=0,
        /// C=0, so callers always see the full list of codes.
        /// </summary>
        static DCLicensingData GetLicensingData(Entity entity, bool fillOtherItems)
        {
            var licensingMngtSvcHelper = new LicensingMngtSvcHelper(entity.Context);
            var licenseCtx = LicensingModule.GetLicensingModule(entity.Context);

            var license = licensingMngtSvcHelper.GetLicensingData(licenseCtx.LicensingProductKey, entity.LicenceExternalId);
            if (license == null)
            {
                throw new GetLicensingException();
            }

            if (fillOtherItems)
            {
                var codes = licensingMngtSvcHelper.GetLicensingItemCodes();
                if (license.Packages == null)
                {
                    license.Packages = new List<DCLicensingPackage>();
                }
                // With no package at all, an empty one is created so that the placeholder items
                // have somewhere to go.
                if (license.Packages.Count == 0) // add one faking the rent package
                {
                    license.Packages.Add(new DCLicensingPackage()
                    {
                        Data = new List<DCLicensingItem>()
                    });
                }

                var data = license.Packages.First().Data;
                foreach (var item in codes)
                {
                    if (!data.Any(x => x.Code == item.Code))
                    {
                        data.Add(new DCLicensingItem()
                        {
                            Code = item.Code,
                            Count = 0
                        });
                    }
                }
            }

            return license;
        }

        /// <summary>
        /// Returns null instead of throwing when building the core module or reading the data kind
        /// fails, so callers must handle null.
        /// </summary>
        static string GetDatabaseKind(Entity entity)
        {
            string kind = null;
            try
            {
                kind = GetCoreModule(entity).GetDataKind();
            }
            catch
            {

            }

            return kind;
        }

        /// <summary>
        /// Each call builds a new context on the entity's host, logged into the entity's own
        /// database, and returns the core module for it.
        /// </summary>
        static CoreModule GetCoreModule(Entity entity)
        {
            Context ctx = BTHost.CreateContext(entity.HostId, new JCLoginDb(entity.DatabaseName, true));
            var cm = CoreModule.GetCoreModule(ctx);
            return cm;
        }

        /// <summary>
        /// Copies the document store of one entity to another. It returns InvalidParameters when
        /// either entity is null. It returns Ok without copying when the source document directory
        /// does not exist. Any exception is logged and turns the result into Error.
        /// </summary>
        static Status CloneGED(Entity sourceEntity, Entity targetEntity, bool cloneDocuments = true)
        {
            if (!Preconditions.Create().Requires(targetEntity != null, "targetEntity is not defined!").Requires(sourceEntity != null, "sourceEntity is not defined!").CheckNoThrowException()) return Status.InvalidParameters;

            Status status = Status.Ok;
            using (var logger = LoggerHelper.CreateMethodLogger(Log, "CloneGED"))
            {
                try
                {
                    var sourceCm = GetCoreModule(sourceEntity);
                    if (System.IO.Directory.Exists(sourceCm.GetJCDocumentPath()))
                    {
                        var targetCm = GetCoreModule(targetEntity);

                        string srcPath = null;
                        string destPath = null;

                        // With cloneDocuments, the whole document directory is copied and then the
                        // buckets are cloned. Otherwise only the _JcSrv subfolder is copied.
                        if (cloneDocuments)
                        {
                            srcPath = sourceCm.GetJCDocumentPath();
                            destPath = targetCm.GetJCDocumentPath();
                        }
                        else // only the _JcSrv
                        {
                            srcPath = System.IO.Path.Combine(sourceCm.GetJCDocumentPath(), "_JcSrv");
                            destPath = System.IO.Path.Combine(targetCm.GetJCDocumentPath(), "_JcSrv");
                            // The target's document tables are truncated before the copy, so a
                            // clone without documents keeps no document rows from the target.
                            CleanupGEDTables(targetEntity);
                        }

                        FileHelper.Copy(srcPath, destPath);

                        if (cloneDocuments)
                        {
                            // The result of the bucket copy becomes the result of the whole clone.
                            status = CloneBuckets(sourceCm.Context, targetCm.Context);
                        }
                    }
                }
                catch (Exception ex)
                {
                    status = Status.Error;
                    logger.Error("Unable to copy ged. {0}", ex.Message);
                }
            }
            return status;
        }

        /// <summary>
        /// Copies the source entity's relative bucket root to the target's relative root in every
        /// bucket listed in the intervals except the active bucket. It returns Ok at once when the
        /// source has no bucket defined.
        /// </summary>
        static Status CloneBuckets(Context sourceContext, Context targetContext)
        {
            var status = Status.Ok;
            using (var logger = LoggerHelper.CreateMethodLogger(Log, "CloneGED"))
            {
                try
                {
                    var srcModule = BucketsModule.GetModule(sourceContext);
                    if (!srcModule.IsBucketDefined()) return Status.Ok;

                    var intervals = srcModule.GetIntervals();
                    var excludeKey = srcModule.GetActiveBucketKey();
                    var relativeSrcPath = srcModule.GetRelativeRoot();

                    var destModule = BucketsModule.GetModule(targetContext);
                    var relativeDestPath = destModule.GetRelativeRoot();

                    foreach (var interval in intervals.Intervals.Where(x => !x.Key.Equals(excludeKey)))
                    {
                        var bucket = Singleton<BucketFactories>.Instance.Create(Singleton<BucketDefinitionsManager>.Instance.Get()[interval.Key]);
                        if (bucket == null)
                        {
                            // An interval whose definition yields no bucket is only warned about,
                            // and the loop goes on.
                            logger.Warn("No bucket defined has key " + interval.Key);
                            continue;
                        }

                        if (!bucket.CopyDirectory(relativeSrcPath, relativeDestPath))
                        {
                            logger.Error("Unable to copy ged from buckets.");
                            // The first failed directory copy stops the loop and returns Error, so
                            // the later intervals are not copied.
                            return Status.Error;
                        }
                    }
                }
                catch (Exception ex)
                {
                    status = Status.Error;
                    logger.Error("Unable to copy ged from buckets. {0}", ex.Message);
                }
            }
            return status;
        }

        /// <summary>
        /// Restores a backup file into dbName by running pg_restore with the given context's
        /// credentials and host. It returns true only on a zero exit code. Any exception is logged
        /// and gives false, including a failed cast of the host descriptor to
        /// PostgresHostDescriptor.
        /// </summary>
        public static bool Restore(string backupFilename, string dbName, Context context)
        {
            var success = true;
            try
            {
                string toolsBinPath = ConfigurationManager.AppSettings["PgtoolsBinPath"];
                // When the PgtoolsBinPath setting is empty, the bare executable name is used and
                // left to the process lookup.
                string programFilePathPgRestore = string.IsNullOrEmpty(toolsBinPath) ? "pg_restore.exe" : Path.Combine(toolsBinPath, "pg_restore.exe");

                using (Process process = new Process())
                {
                    // -d names the target database and the last argument is the dump file. Both
                    // are quoted so that names with spaces or quotes survive as single arguments.
                    ProcessStartInfo processStartInfo = new ProcessStartInfo(programFilePathPgRestore, $"-d {QuoteArgument(dbName)} {QuoteArgument(backupFilename)}")
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                    };
                    // Connection settings go to pg_restore through the environment of the started
                    // process only.
                    processStartInfo.EnvironmentVariables["PGUSER"] = context.Storage.User.Name;
                    processStartInfo.EnvironmentVariables["PGPASSWORD"] = context.Storage.User.Password.ToPlainTextString();
                    processStartInfo.EnvironmentVariables["PGHOST"] = ((PostgresHostDescriptor)context.Storage.ConnectionDescriptor.HostDescr).IpAddress;
                    processStartInfo.EnvironmentVariables["PGPORT"] = ((PostgresHostDescriptor)context.Storage.ConnectionDescriptor.HostDescr).Port.ToString();
                    process.StartInfo = processStartInfo;
                    process.Start();
                    // Only a zero exit code counts as a successful restore.
                    process.WaitForExit();
                    success = process.ExitCode == 0;
                }
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Dumps dbName to backupFilename with pg_dump and returns true only on a zero exit code.
        /// Exceptions are swallowed without logging and give false. The context parameter is used
        /// only for the backup log line.
        /// </summary>
        private static bool DoBackup(string backupFilename, string dbName, Context context, int hostId)
        {
            var success = true;

            try
            {
                string toolsBinPath = ConfigurationManager.AppSettings["PgtoolsBinPath"];
                string programFilePath = string.IsNullOrEmpty(toolsBinPath) ? "pg_dump.exe" : Path.Combine(toolsBinPath, "pg_dump.exe");

                var pgDumpOptions = ConfigurationManager.AppSettings["PgDumpOptions"];
                // The options always include custom format (-Fc) and large objects (-b), and -Z1
                // compression unless the setting already has a -Z. For example, an empty setting
                // gives "-Z1 -b -Fc", "--no-owner" gives "-Z1 -b -Fc --no-owner", and "-Z5" gives
                // "-b -Fc -Z5".
                if (string.IsNullOrWhiteSpace(pgDumpOptions))
                {
                    pgDumpOptions = "-Z1 -b -Fc";
                }
                else
                {
                    if (!pgDumpOptions.Contains("-Z"))
                    {
                        pgDumpOptions = "-Z1 -b -Fc " + pgDumpOptions;
                    }
                    else
                    {
                        pgDumpOptions = "-b -Fc " + pgDumpOptions;
                    }
                }

                // The dump connects with the host's "postgres" credentials, not the entity's own
                // database user, given to pg_dump through the environment of the started process only.
                var sourceContext = BTHost.CreateContext(hostId, "postgres");

                using (Process process = new Process())
                {
                    // The options come first, then -f with the output file, and the database name
                    // last as the positional argument.
                    ProcessStartInfo processStartInfo = new ProcessStartInfo(programFilePath, $"{pgDumpOptions} -f {QuoteArgument(backupFilename)} {QuoteArgument(dbName)}")
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                    };
                    processStartInfo.EnvironmentVariables["PGUSER"] = sourceContext.Storage.User.Name;
                    processStartInfo.EnvironmentVariables["PGPASSWORD"] = sourceContext.Storage.User.Password.ToPlainTextString();
                    processStartInfo.EnvironmentVariables["PGHOST"] = ((PostgresHostDescriptor)sourceContext.Storage.ConnectionDescriptor.HostDescr).IpAddress;
                    processStartInfo.EnvironmentVariables["PGPORT"] = ((PostgresHostDescriptor)sourceContext.Storage.ConnectionDescriptor.HostDescr).Port.ToString();
                    process.StartInfo = processStartInfo;
                    process.Start();
                    // This blocks until pg_dump exits, with no timeout, so the calling thread is
                    // held for the whole dump.
                    process.WaitForExit();
                    success = process.ExitCode == 0;
                }
            }
            catch
            {
                success = false;
            }

            // The log line is written only after a successful dump. It uses the caller's context,
            // so the user named in it is the caller and not the "postgres" login.
            if (success)
            {
                WriteBackupLog(context, dbName);
            }

            return success;
        }

        /// <summary>
        /// Appends a line with the date, the entity key and the current user to the backup log
        /// </summary>
        private static void WriteBackupLog(Context context, string entityKey)
        {
            // Does nothing when there is no multi-entities configuration or no DocumentsRoot. The
            // StreamWriter opens BackupLog.txt in append mode, and a missing current user is
            // written as "???". Errors are only logged, so a logging failure never changes a
            // backup's result.
            try
            {
                var user = context.GetCurrentUserLogin();
                var config = context.GetMultiEntitiesConfig();
                if (config == null || string.IsNullOrEmpty(config.DocumentsRoot)) return;

                var documentsRoot = config.DocumentsRoot;
                using (var writer = new System.IO.StreamWriter(Path.Combine(documentsRoot, "BackupLog.txt"), true))
                {
                    writer.WriteLine($"{DateTime.Now} | {entityKey} | {user?.UserName ?? "???"}");
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Does not change the owner directly. It wraps the entity key in a ChangeOwnerAction and
        /// sends it, with the redirect URL, through the account-creation email of BTAccount, whose
        /// status is returned.
        /// </summary>
        private static Status ScheduleChangeOwner(string newOwnerEmail, Entity entity, string redirectUrl)
        {
            var action = new ChangeOwnerAction { EntityKey = entity.Key };
            return BTAccount.SendCreateAccountEmail(newOwnerEmail, redirectUrl, action, entity.Context);
        }

        /// <summary>
        /// For an environment-service context, a new context is built from the multi-entities
        /// configuration. Any other context is returned unchanged.
        /// </summary>
        private static Context GetHubContext(Context context)
        {
            if (context.GetIsEnvServiceContext())
            {
                return context.GetMultiEntitiesConfig().CreateContext();
            }
            return context;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Wraps a value in double quotes so that a Windows command line reads it back as one
        /// argument. Backslashes are literal unless they come before a quote, in which case they
        /// are doubled and one more escapes the quote. For example, a\"b becomes "a\\\"b", C:\dir\
        /// becomes "C:\dir\\", and null becomes "".
        /// </summary>
        private static string QuoteArgument(string value)
        {
            value = value ?? string.Empty;
            var sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    // Backslashes are only counted here, because how many get written depends on
                    // the character that follows them.
                    backslashes++;
                }
                else if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                    backslashes = 0;
                }
                else
                {
                    sb.Append('\\', backslashes);
                    sb.Append(c);
                    backslashes = 0;
                }
            }
            // Trailing backslashes are doubled so that they do not escape the closing quote.
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// Deletes an entity and, when requested, its whole subtree first. It returns false on the
        /// first failing child, on a failed database deletion, on a failed record deletion or on
        /// any exception, which is logged. Documents and resources are removed before the database,
        /// so a database failure returns false with them already gone.
        /// </summary>
        private static bool Delete(Entity entity, bool detachDependencies, bool deleteChildren)
        {
            bool ret = false;
            try
            {
                if (deleteChildren)
                {
                    if (!DeleteChildren(entity, detachDependencies))
                    {
                        return false;
                    }
                }

                DeleteGED(entity);
                DeleteResource(entity);

                // Detach dependencies before deleting the database since we need access to some tables in the database
                if (detachDependencies)
                {
                    DetachDependencies(entity, entity.Context);
                }

                // The database is dropped through the host's "postgres" login, because the
                // entity's own user cannot remove its own database. The same context then removes
                // that user.
                Context ctx = BTHost.CreateContext(entity.HostId, "postgres");
                var status = DeleteDatabase(entity.DatabaseName, ctx, 12);
                if (status != Status.Ok)
                {
                    return false;
                }

                DeleteDBUser(entity, ctx);

                ret = entity.Delete() == Status.Ok;
                if (ret)
                {
                    // The host's entity count is lowered, saved and synchronized only when the
                    // entity record was really deleted.
                    entity.Host.NumEntities--;
                    entity.Host.Save();

                    InfraSynchHelper.Synchronize(entity.Host);
                }

                // The infrastructure delete runs whatever the result of entity.Delete.
                InfraSynchHelper.Delete(entity);
            }
            catch (Exception ex)
            {
                Log.Error(ex.Message);
                ret = false;
            }

            return ret;
        }

        /// <summary>
        /// Removes the resource directory named after the entity key. It returns quietly when the
        /// resource bucket is not defined, cannot be created or has no such directory, and it
        /// deletes recursively otherwise.
        /// </summary>
        private static void DeleteResource(Entity entity)
        {
            // delete ressource directory
            var defaults = Singleton<BucketDefinitionsManager>.Instance.Get();
            if (defaults == null || defaults?.Definitions.Any(x => x.Key == c_ResourceBucketKey) != true) return;

            IBucket targetBucket = Singleton<BucketFactories>.Instance.Create(Singleton<BucketDefinitionsManager>.Instance.Get()[c_ResourceBucketKey]);
            if (targetBucket == null || !targetBucket.DirectoryExists(entity.Key)) return;

            targetBucket.DeleteDirectory(entity.Key, true);
        }

        /// <summary>
        /// Deletes the entity's local document directory and then the directory of the same name in
        /// every interval bucket except the active one. Failures are gathered into one summary log
        /// line and never propagate to the caller. The bucket deletion still runs after a failed
        /// local delete.
        /// </summary>
        private static void DeleteGED(Entity entity)
        {
            bool error = false;
            try
            {
                var cm = GetCoreModule(entity);
                var jcPath = cm.GetJCDocumentPath();
                if (Directory.Exists(jcPath))
                {
                    try
                    {
                        Directory.Delete(jcPath, true);
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex);
                        error = true;
                    }
                }

                var module = BucketsModule.GetModule(cm.Context);
                if (module.IsBucketDefined())
                {
                    // then delete the directories in the buckets
                    var dirName = jcPath.Substring(jcPath.LastIndexOf('\\') + 1);

                    var intervals = module.GetIntervals();
                    var excludeKey = module.GetActiveBucketKey();

                    foreach (var interval in intervals.Intervals)
                    {
                        if (interval.Key != excludeKey)
                        {
                            var bucket = Singleton<BucketFactories>.Instance.Create(Singleton<BucketDefinitionsManager>.Instance.Get()[interval.Key]);
                            if (!bucket.DeleteDirectory(dirName, true))
                            {
                                error = true;
                            }
                        }

                    }
                }

            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
            if (error)
            {
                Log.Error("An error occured while deleting the GED of entity key " + entity.Key + ". Check exception logs.");
            }
        }

        /// <summary>
        /// Loads the direct children through ParentId and deletes each one with deleteChildren set,
        /// so the subtree goes depth first. A failed load or no children counts as success. The
        /// first failure stops the loop, and siblings deleted before it stay deleted.
        /// </summary>
        private static bool DeleteChildren(Entity entity, bool detachDependencies)
        {
            // First delete children
            EntityCollection children = new EntityCollection(entity.Context);
            Status status = children.Load(new Criterion(MultiEntitiesEnum.Entity, EntityAttributes.ParentId, entity.Id));
            if (status != Status.Ok || children.Count == 0)
            {
                return true;
            }

            foreach (Entity child in children)
            {
                if (!Delete(child, detachDependencies, true))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool DeleteDBUser(Entity entity, Context context)
        {
            return DeleteDBUser(entity.DbUserName, entity.DbUserPassword, context);
        }

        /// <summary>
        /// Builds an internal User for the name and password and returns true only when its
        /// deletion gives Ok.
        /// </summary>
        private static bool DeleteDBUser(string userName, SecureString password, Context context)
        {
            User user = new User(userName, password, context)
            {
                IsInternal = true
            };

            return user.Delete() == Status.Ok;
        }

        /// <summary>
        /// True when at least one mapping in the c_ExternalUserId collection links the UserLogin
        /// class to this exact external id string.
        /// </summary>
        private static bool ExternalIdExists(string externalId, Context context)
        {
            IdMappingCollection idMappings = new IdMappingCollection(c_ExternalUserId, context);
            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.ClassId, ClassIds.Get(typeof(UserLogin))));
            criteria.Add(new Criterion(MappingEntity.IdMapping, IdMappingAttributes.MappingString, externalId));

            idMappings.Load(criteria);
            return idMappings.Any();
        }

        /// <summary>
        /// Remove all documents from all JC_* tables. Used when cloning an entity without its documents
        /// </summary>
        private static void CleanupGEDTables(Entity entity)
        {
            // The four document tables are emptied by a single truncate statement inside one
            // transaction, and the statement's status decides how EndTransaction ends it. Any
            // failure is logged only as a warning, so CloneGED goes on copying.
            try
            {
                var ctx = CreateContext(entity);
                var tableList = new[] { ctx.Storage.TableName(MappingEntity.JaltetroIdMapping), ctx.Storage.TableName(IndexedJaltetroEntity.Index), ctx.Storage.TableName(IndexedJaltetroEntity.Content), ctx.Storage.TableName(JaltetroEntity.Document) };
                var qb = ctx.Storage.CreateQueryBuilder();
                qb += "truncate " + string.Join(",", tableList);

                var dbHelper = ctx.Storage.NewReference();
                try
                {
                    dbHelper.Open(false);
                    dbHelper.BeginTransaction();

                    var jaltetroDocAccess = new DAJaltetroDoc(ctx.Storage);
                    var status = jaltetroDocAccess.ExecuteNonQuery(qb);

                    dbHelper.EndTransaction(status);
                    dbHelper.Close();
                }
                catch (Exception ex)
                {
                    dbHelper.Close(ex);
                }
            }
            catch (Exception ex)
            {
                Log.Warn("Unable to clean up Ge related tables: " + ex.Message);
            }
        }

        /// <summary>
        /// Sets the EDITION_EXTERNAL_ID item in the first package, with the Count holding an id
        /// rather than a quantity. A source edition with a positive id overwrites or adds the item
        /// with that id. Otherwise the source entity's own id is added only when the item is
        /// missing. For example, edition 42 with an existing item of 7 gives 42, and no edition, no
        /// item and entity id 15 gives 15.
        /// </summary>
        private static void SetupEdition(DCLicensingData licenceData, Entity sourceEntity)
        {
            if (licenceData.Packages == null || licenceData.Packages.Count == 0) return;

            var items = licenceData.Packages.FirstOrDefault()?.Data;
            if (items == null) return;

            var extIdItem = items.FirstOrDefault(x => x.Code.Equals("EDITION_EXTERNAL_ID"));

            if (sourceEntity.EditionRef != null && sourceEntity.EditionRef.LicenceExternalId.GetValueOrDefault() > 0)
            {
                if (extIdItem != null)
                {
                    extIdItem.Count = sourceEntity.EditionRef.LicenceExternalId.Value;
                }
                else
                {
                    items.Add(new DCLicensingItem
                    {
                        Code = "EDITION_EXTERNAL_ID",
                        Count = sourceEntity.EditionRef.LicenceExternalId.Value
                    });
                }
            }
            else if (extIdItem == null)
            {
                items.Add(new DCLicensingItem
                {
                    Code = "EDITION_EXTERNAL_ID",
                    Count = sourceEntity.LicenceExternalId
                });
            }
        }

        /// <summary>
        /// Returns null unless the entity, its host and the host's address, user name and encrypted
        /// password are all present. The password is copied still encrypted.
        /// </summary>
        private static DBInfo TryGetDBInfoFromHubDb(Entity entity)
        {
            DBInfo dbInfo = null;
            if (entity != null && entity.Host != null
                && !string.IsNullOrWhiteSpace(entity.Host.Address) && !string.IsNullOrWhiteSpace(entity.Host.DbUserName)
                && !string.IsNullOrWhiteSpace(entity.Host.EncryptedDbUserPassword)
                )
            {
                dbInfo = new DBInfo
                {
                    HostId = entity.HostId,
                    Address = entity.Host.Address,
                    Port = entity.Host.Port,
                    DbUserName = entity.Host.DbUserName,
                    AsUser = entity.Host.AsUser,
                    EncryptedDbUserPassword = entity.Host.EncryptedDbUserPassword
                };

            }
            return dbInfo;
        }

        /// <summary>
        /// Returns null for a null context. Otherwise the client points at the configured hub API
        /// URL and gets an access token only when one is given.
        /// </summary>
        public static AuthenticatioAPIClient GetHubWebClient(Context context, string accessToken = null)
        {
            if (context == null)
            {
                return null;
            }

            AuthenticatioAPIClient client = new AuthenticatioAPIClient(context.GetMultiEntitiesConfig().HubApiURL);
            if (accessToken != null)
            {
                client.SetAccessToken(accessToken);
            }

            return client;
        }

        /// <summary>
        /// The database user name equals the database name, and the password is derived from that
        /// name by PasswordEncryptor, so entities with the same database name get the same
        /// password.
        /// </summary>
        private static void SetNewDBinfo(Entity entity)
        {
            entity.DbUserName = entity.DatabaseName;
            entity.DbUserPassword = Singleton<PasswordEncryptor>.Instance.EncryptPassword(entity.DbUserName).ToSecureString();
        }

        #endregion

        #region Utility properties

        /// <summary>
        /// The logger named "BTEntity" is created on first use and reused after that.
        /// </summary>
        static Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("BTEntity");
                return m_logger;
            }
        }

        #endregion

        #region Entity report

        /// <summary>
        /// Builds the criteria from the search words, filters and extra criteria. When attributes
        /// are given, it queries only those attributes, otherwise it loads whole rows, with the
        /// offset and limit passed through in both cases. Any status other than Ok returns null
        /// instead of a partial report.
        /// </summary>
        public static EntityReport GetEntityReportList(Context context, int entityParentId, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum[] attributes = null, int limit = 0, int offset = 0)
        {
            EntityReport er = new EntityReport(context) { EntityParentId = entityParentId };
            Criteria criteria = BuildEntityReportCriteria(searchWords, filters, additionalCriteria);
            er.SortDescriptor = sortDescriptor;
            Status status = Status.Ok;
            if (attributes != null)
            {
                status = er.Query(attributes, criteria, offset, limit);
            }
            else
            {
                status = er.Load(criteria, offset, limit);
            }

            if (status != Status.Ok)
            {
                er = null;
            }

            return er;
        }

        /// <summary>
        /// Uses the same criteria and sort as the report list but returns only the values of
        /// idAttribute, with no paging.
        /// </summary>
        public static List<int> GetEntityReportIds(Context context, int entityParentId, SortDescriptor sortDescriptor = null, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCriteria = null, System.Enum idAttribute = null)
        {
            EntityReport er = new EntityReport(context) { EntityParentId = entityParentId };
            Criteria criteria = BuildEntityReportCriteria(searchWords, filters, additionalCriteria);
            er.SortDescriptor = sortDescriptor;
            return er.GetIds(MultiEntitiesEnum.Entity, idAttribute, null, criteria);
        }

        /// <summary>
        /// Counts the rows matching the same criteria as the report list, without sort or paging.
        /// </summary>
        public static long GetEntityReportCount(Context context, int entityParentId, string[] searchWords = null, FilterCollection filters = null, ICriteria additionalCritria = null)
        {
            EntityReport er = new EntityReport(context) { EntityParentId = entityParentId };
            Criteria criteria = BuildEntityReportCriteria(searchWords, filters, additionalCritria);
            return er.QueryCount(criteria);
        }

        /// <summary>
        /// Does nothing unless the context could have read access to entities. By default,
        /// syncWithSearchWordsOnly leaves the filters out of the criteria, so the filter values are
        /// synced against the search words and extra criteria only. The filter collection is still
        /// passed on to be synced.
        /// </summary>
        public static void SyncEntityReportFilters(Context context, int entityParentId, FilterCollection filters, string[] searchWords = null, ICriteria additionalCriteria = null, bool syncWithSearchWordsOnly = true)
        {
            if (Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(Entity), (int)AccessRights.Read, context))
            {
                DAEntityReport da = new DAEntityReport(context.Storage) { Language = context.Culture.TwoLetterISOLanguageName, EntityParentId = entityParentId };
                ICriteria criteria = BuildEntityReportCriteria(searchWords, syncWithSearchWordsOnly ? null : filters, additionalCriteria);
                BTFilter.SyncFilters(da, criteria, filters, context);
            }
        }

        #endregion
    }

}
