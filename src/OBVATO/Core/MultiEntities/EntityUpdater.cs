/*
 * Upgrades one entity to a target application environment and gathers any errors into a readable
 * message. Update marks the entity as updating, then either just re-points it at the new
 * environment when it is already at the target version, or runs the full sequence. That sequence
 * is pre-update SQL scripts, database update, post-update SQL scripts, environment switch,
 * scheduled job re-targeting, report and collection file copies and template republishing, each
 * running only if the step before returned Ok. The update folder found in Update and the context
 * created by UpdateDB are shared through fields, and the later copy steps depend on both. The
 * previous entity state is restored whether Update returns or throws.
 */
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MultiEntities.BusinessTools;
using OBVATO.Core.MultiEntities.utils;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;

namespace OBVATO.Core.MultiEntities
{
    public class EntityUpdater
    {
        public EntityUpdater(Entity entity, AppEnvironment appEnvironment)
        {
            m_Entity = entity;
            m_AppEnvironment = appEnvironment;
        }

        /// <summary>
        /// Empty when no step has failed; otherwise a header plus one step and message pair for
        /// each failure recorded by AddToErrorMessage.
        /// </summary>
        public string ErrorMessage { get { return m_ErrorMessage != null ? m_ErrorMessage.ToString() : string.Empty; } }

        /// <summary>
        /// Create the update folder structure if it does not exist.
        /// </summary>
        /// <param name="version">This version is converted in string using the stringversion part and it's used to create a folder</param>
        
        public static Status InitializeFolders(string updateFolder, string version)
        {
            // Creates <updateFolder>\<version>\0_updates with its four subfolders; CreateDirectory
            // also makes missing parents and leaves existing folders alone, so calling this twice
            // is harmless.
            var status = Status.Ok;
            try
            {
                var dir = Path.Combine(updateFolder, version, c_UpdateFolder);
                Directory.CreateDirectory(Path.Combine(dir, c_PreUpdateScriptFolder));
                Directory.CreateDirectory(Path.Combine(dir, c_PostUpdateScriptFolder));
                Directory.CreateDirectory(Path.Combine(dir, c_ReportFolder));
                Directory.CreateDirectory(Path.Combine(dir, c_CollectionFolder));

                // A second tree is created under the version string as re-formatted by ToVersion
                // and ToString, but only if its 0_updates folder does not exist yet; when both
                // strings are equal, the first block has already created it.
                var ss = version.ToVersion(false, true).ToString(false);
                dir = Path.Combine(updateFolder, ss, c_UpdateFolder);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(Path.Combine(dir, c_PreUpdateScriptFolder));
                    Directory.CreateDirectory(Path.Combine(dir, c_PostUpdateScriptFolder));
                    Directory.CreateDirectory(Path.Combine(dir, c_ReportFolder));
                    Directory.CreateDirectory(Path.Combine(dir, c_CollectionFolder));
                }
            }
            catch (Exception)
            {
                // Any I/O failure, including one on the second tree, is reported only as
                // Status.Error; folders already made are kept.
                status = Status.Error;
            }
            return status;
        }

        public Status Update(bool forceUpdate = false)
        {
            var status = Status.Ok;
            var currentState = m_Entity.EntityState;


            m_Entity.EntityState = EntityState.Updating;
            // The Updating state is persisted and synchronized before any work starts.
            m_Entity.Save();
            try
            {

            InfraSynchHelper.Synchronize(m_Entity, true, null);
            // if entity is already up to date, just set the new AppEnvironment
            if (!forceUpdate && m_Entity.AppEnvRef != null && m_Entity.CurrentVersion == m_AppEnvironment.AppVersion)
            {
                // This shortcut needs AppEnvRef to be set already; an entity without one goes
                // through the full path even when its version matches.
                status = SetNewAppEnv(Status.Ok);
                if (status == Status.Ok)
                {
                    ChangeScheduledJobsEnvironnement();
                }
            }
            else
            {
                var version = IsMajorUpdate(m_Entity.CurrentVersion, m_AppEnvironment.AppVersion) ? m_AppEnvironment.AppVersion.ToString(false) : m_AppEnvironment.AppVersion.ToJCStringVersion(false);
                m_UpdateFolder = Path.Combine(m_Entity.Context.GetMultiEntitiesConfig().UpdateFolder, version, c_UpdateFolder);
                // No update folder for this version means there are no scripts or files to apply,
                // so only the database update, environment switch, job re-targeting and template
                // publishing run.
                if (string.IsNullOrWhiteSpace(m_UpdateFolder) || !Directory.Exists(m_UpdateFolder))
                {
                    status = UpdateDB();
                    if (status == Status.Ok)
                    {
                        status = SetNewAppEnv(status);
                        if (status == Status.Ok)
                        {
                            ChangeScheduledJobsEnvironnement();
                            PublishTemplate();
                        }
                    }
                }
                else
                {
                    // Pre-update scripts must succeed before UpdateDB; a failure stops the
                    // sequence and leaves CurrentVersion and AppEnvRef unchanged.
                    status = RunPreUpdateScript();
                    if (status != Status.Ok)
                    {
                        Log.Error("An error occured when running pre-update scripts on {0}.", m_Entity.Key);
                    }
                    else
                    {
                        status = UpdateDB();
                        if (status == Status.Ok)
                        {
                            status = RunPostUpdateScript();
                            if (status != Status.Ok)
                            {
                                Log.Error("An error occured when running post-update scripts on {0}.", m_Entity.Key);
                            }
                            else
                            {
                                status = SetNewAppEnv(status);
                                if (status == Status.Ok)
                                {
                                    ChangeScheduledJobsEnvironnement();
                                    // These copy steps log per-file failures and do not change
                                    // status, so a failed copy does not make Update fail.
                                    UpdateReports();
                                    UpdateNonMrtReports();
                                    UpdateCollections();
                                    PublishTemplate();
                                }
                            }
                        }
                    }
                }
            }

            }
            finally
            {
                // Runs even when a step throws, restoring the saved state and synchronizing it
                // again.
                m_Entity.EntityState = currentState;
                m_Entity.Save();
                InfraSynchHelper.Synchronize(m_Entity, true, null);
            }
            return status;
        }

        private bool IsMajorUpdate(Version entityVersion, Version appEnvVersion)
        {
            if (entityVersion == null)
            {
                return true;// there was not update to the entity yet ; doesn't have a fixed version
            }

            if ((appEnvVersion.Major == entityVersion.Major) && (appEnvVersion.Minor == entityVersion.Minor) &&
                (appEnvVersion.Build == entityVersion.Build))
            {
                return false;
            }

            return true;
        }

        private Status SetNewAppEnv(Status status)
        {
            // Points the entity at the new environment, clears FixedVersion and records the
            // environment's version as current; the result of Save is the step's status.
            m_Entity.AppEnvRef = m_AppEnvironment;
            m_Entity.FixedVersion = null;
            m_Entity.CurrentVersion = m_AppEnvironment.AppVersion;
            status = m_Entity.Save();
            return status;
        }

        private Status UpdateDB()
        {
            var status = Status.Ok;
            try
            {
                Log.Info("Updating entity: {0}", m_Entity.Key);
                m_CurrentUpdateStep = "Update database schema";
                // Success is judged only by CreateContext returning a context without throwing.
                // The context is kept in m_context because UpdateReports, UpdateNonMrtReports and
                // UpdateCollections use it to find the document path.
                m_context = BTEntity.CreateContext(m_Entity, null, true, null);
                if (m_context == null)
                {
                    throw new Exception("Updating entity failed!");
                }

                Log.Info("Entity updated successfully: {0}", m_Entity.Key);
            }
            catch (Exception ex)
            {
                status = Status.Error;
                Log.Error("Update entity failed: {0}", m_Entity.Key);
                Log.Error(ex.Message);
                AddToErrorMessage(ex.Message);
            }
            return status;
        }

        private void UpdateCollections()
        {
            m_CurrentUpdateStep = "Update collections";
            var sourceCollectionPath = Path.Combine(m_UpdateFolder, c_CollectionFolder);
            // Without a collections subfolder under the update folder, this step does nothing.
            if (!Directory.Exists(sourceCollectionPath))
            {
                return;
            }

            var cm = CoreModule.CreateCoreModule(m_context);
            var destFolder = Path.Combine(cm.GetJCDocumentPath(), c_DestCollectionFolder);
            var dd = new DirectoryInfo(sourceCollectionPath);

            // Only .zip files at the top level are copied, overwriting same-named files; a failed
            // copy is logged and the loop continues with the next file.
            var files = dd.EnumerateFiles("*.zip", SearchOption.TopDirectoryOnly);
            foreach (var f in files)
            {
                try
                {
                    File.Copy(f.FullName, Path.Combine(destFolder, f.Name), true);
                }
                catch (Exception)
                {
                    Log.Error("Unable to copy {0} on {1}.", f.FullName, m_Entity.Key);
                }
            }
        }

        private void UpdateReports()
        {
            m_CurrentUpdateStep = "Update reports";
            var sourceReportPath = Path.Combine(m_UpdateFolder, c_ReportFolder);
            if (!Directory.Exists(sourceReportPath))
            {
                return;
            }

            var cm = CoreModule.CreateCoreModule(m_context);
            // A no.report file in the entity's document path turns off all report copying for that
            // entity, here and in UpdateNonMrtReports.
            if (File.Exists(Path.Combine(cm.GetJCDocumentPath(), c_NoReport)))
            {
                return;
            }

            var destFolder = Path.Combine(cm.GetJCDocumentPath(), c_DestReportFolder);
            var dd = new DirectoryInfo(sourceReportPath);

            var files = dd.EnumerateFiles("*.zip", SearchOption.TopDirectoryOnly);
            foreach (var f in files)
            {
                try
                {
                    File.Copy(f.FullName, Path.Combine(destFolder, f.Name), true);
                }
                catch (Exception)
                {
                    Log.Error("Unable to copy {0} on {1}.", f.FullName, m_Entity.Key);
                }
            }
        }

        private void UpdateNonMrtReports()
        {
            m_CurrentUpdateStep = "Update non mrt reports";
            // Each of the EN, FR and img subfolders of reports is handled on its own; a missing
            // subfolder is skipped.
            UpdateNonMrtReports("EN");
            UpdateNonMrtReports("FR");
            UpdateNonMrtReports("img");
        }

        private void UpdateNonMrtReports(string subFolder)
        {
            var sourceReportPath = Path.Combine(m_UpdateFolder, c_ReportFolder, subFolder);
            if (!Directory.Exists(sourceReportPath))
            {
                return;
            }

            var cm = CoreModule.CreateCoreModule(m_context);
            if (File.Exists(Path.Combine(cm.GetJCDocumentPath(), c_NoReport)))
            {
                return;
            }

            var destFolder = Path.Combine(cm.GetJCDocumentPath(), c_DestReportFolder, subFolder);
            var dd = new DirectoryInfo(sourceReportPath);

            // Unlike the top-level report step, every file type is copied from these subfolders.
            var files = dd.EnumerateFiles("*.*", SearchOption.TopDirectoryOnly);
            foreach (var f in files)
            {
                try
                {
                    File.Copy(f.FullName, Path.Combine(destFolder, f.Name), true);
                }
                catch (Exception)
                {
                    Log.Error("Unable to copy {0} on {1}.", f.FullName, m_Entity.Key);
                }
            }
        }

        private void PublishTemplate()
        {
            try
            {
                // Only template entities are republished; any failure is logged and does not
                // affect the update's status.
                var ok = BTEntity.IsTemplateEntity(m_Entity.Id, m_Entity.Context);
                if (ok)
                {
                    Log.Info("Republishing " + m_Entity.Key + " ...");
                    BTEntity.PublishEntityTemplate(m_Entity);
                    Log.Info("Republishing " + m_Entity.Key + " done!");
                }
            }
            catch (Exception ex)
            {
                Log.Error("Unbale to republish entity template " + m_Entity.Key);
                Log.Error(ex);
            }
        }

        private void ChangeScheduledJobsEnvironnement()
        {
            // Every scheduled job definition of the entity is re-pointed at the new environment
            // key, and the collection is saved once.
            var sds = BTScheduledJobDef.GetScheduledJobDefs(m_Entity.Context, m_Entity.Key);
            if (sds != null && sds.Any())
            {
                foreach (ScheduledJobDef jobDef in sds)
                {
                    jobDef.AppEnvKey = m_AppEnvironment.AppEnvKey;
                }
                sds.Save();
            }
        }
        
        private Status RunPreUpdateScript()
        {
            m_CurrentUpdateStep = "Running pre update script";
            return RunUpdateScript(c_PreUpdateScriptFolder);
        }

        private Status RunPostUpdateScript()
        {
            m_CurrentUpdateStep = "Running post update script";
            return RunUpdateScript(c_PostUpdateScriptFolder);
        }

        private Status RunUpdateScript(string subFolder)
        {
            var path = Path.Combine(m_UpdateFolder, subFolder);
            if (!Directory.Exists(path))
            {
                return Status.Ok;
            }

            var scriptStatus = Status.Ok;
            var sb = new StringBuilder();
            // All .sql files in the folder are concatenated, in directory enumeration order, into
            // one batch.
            foreach (var file in Directory.EnumerateFiles(path, "*.sql"))
            {
                try
                {
                    sb.Append(File.ReadAllText(file));
                    // A ';' is added when the batch so far does not end with one, so the next file
                    // starts a new statement: "UPDATE t SET a=1" followed by "SELECT 1;" becomes
                    // "UPDATE t SET a=1;SELECT 1;". A file ending in ";" plus a newline still gets
                    // an extra ';'.
                    if (!sb.ToString().EndsWith(";"))
                        sb.Append(";");
                }
                catch (Exception ex)
                {
                    // One unreadable file marks the step as failed, and then no script is executed
                    // at all.
                    scriptStatus = Status.Error;
                    var msg = string.Format("Unable to read {0}.", file);
                    Log.Error(msg);
                    Log.Error(ex);
                    AddToErrorMessage(msg);
                }
            }
            if (scriptStatus == Status.Ok && sb.ToString().Length > 0)
            {
                scriptStatus = RunScripts(sb.ToString());
            }
            return scriptStatus;
        }

        private Status RunScripts(string scripts)
        {
            var pgStorage = GetPostgresDbStorage();
            if (pgStorage == null)
            {
                // A failed login to the entity's database is reported as LoginFailure rather than
                // Error.
                return Status.LoginFailure;
            }

            // The whole batch runs as a single command inside pgStorage.Transaction; an exception
            // is logged, added to ErrorMessage and returned as Error.
            return pgStorage.Transaction(() =>
            {
                var status = Status.Ok;
                try
                {
                    using (var cmdUpdate = pgStorage.CreateCommand())
                    {
                        cmdUpdate.CommandType = System.Data.CommandType.Text;
                        cmdUpdate.CommandText = scripts;
                        cmdUpdate.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    status = Status.Error;
                    Log.Error(ex);
                    AddToErrorMessage(ex.Message);
                }
                return status;
            },false,false);
        }

        private PostgresDbStorage GetPostgresDbStorage()
        {
            // Logs in as an internal user with the entity's own database credentials, against the
            // entity's database and host; returns null if Login fails.
            var user = new User(m_Entity.DbUserName, m_Entity.DbUserPassword, null);
            user.IsInternal = true;
            var pgStorage = new PostgresDbStorage(
                new PostgresDb(m_Entity.DatabaseName, true),
                new PostgresConnectionDescriptor(m_Entity.Host.Address, m_Entity.Host.Port)
            );

            if (pgStorage.Login(user, m_Entity.AsUser))
            {
                return pgStorage;
            }
            return null;
        }

        private void AddToErrorMessage(string message, params object[] args)
        {
            // The first recorded error writes a header naming the entity, its key and the target
            // environment; each call then adds the current step and the message.
            if (m_ErrorMessage == null)
            {
                m_ErrorMessage = new StringBuilder();
                m_ErrorMessage.AppendFormatLine("An error occured during the update of the entity «{0}» ({1}) to the environment {2}. See details below:", 
                                                m_Entity.InternalName,
                                                m_Entity.Key,
                                                m_AppEnvironment.AppEnvKey);
            }
            m_ErrorMessage.AppendFormatLine("Step: {0}.", m_CurrentUpdateStep);
            m_ErrorMessage.AppendFormatLine(message, args);
        }

        private StringBuilder m_ErrorMessage;
        private Context m_context;
        private Entity m_Entity;
        private string m_UpdateFolder;
        /// <summary>
        /// Name of the running step, set as the database, script and copy steps start and quoted in
        /// ErrorMessage.
        /// </summary>
        private string m_CurrentUpdateStep;
        private AppEnvironment m_AppEnvironment;
        private OBVATO.Utilities.Logging.Logger m_logger;
        private OBVATO.Utilities.Logging.Logger Log { get => m_logger ?? (m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("EntityUpdater")); }
        private const string c_UpdateFolder = "0_updates";
        private const string c_PreUpdateScriptFolder = "pre-update-scripts";
        private const string c_PostUpdateScriptFolder = "post-update-scripts";
        private const string c_ReportFolder = "reports";
        private const string c_CollectionFolder = "collections";
        private const string c_DestReportFolder = @"_JcSrv\jcsource\_Modele\Report";
        private const string c_DestCollectionFolder = @"_JcSrv\jcsource\_Modele";
        private const string c_NoReport = "no.report";
    }

}
