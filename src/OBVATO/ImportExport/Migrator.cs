/*
 * Copies data from a source context to a target context by running an ordered list of importers
 * chosen from the flags of a shared MigrationContext. Migrate first validates and initializes that
 * context, then reads the target's non-primary indexes in schema indexed_data, keeps a recreate
 * script and runs a drop script. When a matter filter is set, the filter methods compute matter,
 * employee, client, actor and corporation id sets and store them on the same context object every
 * importer was built with. Every importer is validated before any import runs, then each imports
 * in list order until one fails. The Finalize step always recreates the indexes and resumes and
 * resets the assignee-actor sync; subclasses hook in through the virtual Before/AfterMigrating
 * methods.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Classes;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.Logging;
using OBVATO.Core.BusinessTools;


namespace OBVATO.ImportExport
{
    /// <summary>
    /// Keeps the importer list and the two generated index scripts between the start and end of
    /// Migrate, so one instance carries state from BeforeMigrating to AfterMigrating.
    /// </summary>
    public class Migrator
    {
        /// <summary>
        /// The one context object handed to every importer; the filter methods write their id
        /// arrays into it before any importer runs.
        /// </summary>
        private MigrationContext m_Context;
        /// <summary>
        /// Run order is the order of the Add calls in CreateImporters; Migrate walks this list
        /// front to back.
        /// </summary>
        List<IImporter> m_Importers = new List<IImporter>();
        /// <summary>
        /// Filled by CreateIndexScripts with one CREATE INDEX IF NOT EXISTS statement per line;
        /// null until that query succeeds, and AfterMigrating skips it while blank.
        /// </summary>
        private string m_CreateIndexesScript;
        /// <summary>
        /// Matching DROP INDEX statements, run once in BeforeMigrating before any data is imported.
        /// </summary>
        private string m_DeleteIndexesScript;

        /// <summary>
        /// Fixed groups always added, conditional groups in between. Example: with no matter filter
        /// and every flag false, the list is List, Classification, Currency, Actor, Contact, Corpo,
        /// Employee, Colleague, Fee, FeeImposition and Steno, eleven importers, plus
        /// JaltetroMapping when the source isn't web, giving twelve.
        /// </summary>
        private void CreateImporters(MigrationContext context)
        {
            m_Importers.Add(new ListImporter(context));
            m_Importers.Add(new ClassificationImporter(context));
            m_Importers.Add(new CurrencyImporter(context));
            // GL accounts bring three importers together: GL account, system account and tax.
            if (context.MigrateGLAccounts)
            { 
                m_Importers.Add(new GLAccountImporter(context));
                m_Importers.Add(new SystemAccountImporter(context));
                m_Importers.Add(new TaxImporter(context));
            }
            m_Importers.Add(new ActorImporter(context));
            m_Importers.Add(new ContactImporter(context));
            m_Importers.Add(new CorpoImporter(context));
            // The constructor assigns m_Context to this same object before calling here, so these
            // reads of m_Context and the context parameter see the same flags.
            if (m_Context.MigrateInfoBurreau)
            {
                m_Importers.Add(new InfoBureauImporter(context));
            }
            m_Importers.Add(new EmployeeImporter(context));
            m_Importers.Add(new ColleagueImporter(context));
            // The client importer is also needed whenever a matter filter is active, even if
            // MigrateClients is false.
            if (m_Context.MigrateClients || (m_Context.MigrationMatterFilter != MigrationFilter.None))
                m_Importers.Add(new ClientImporter(context));
            if (m_Context.MigrateSuppliers)
                m_Importers.Add(new SupplierImporter(context));
            // Activity definitions are also pulled in when only MigrateActivities is set.
            if (m_Context.MigrateActivityDefs || m_Context.MigrateActivities)
            {
                m_Importers.Add(new ActivityDefImporter(context));
            }
            if (m_Context.MigrationMatterFilter != MigrationFilter.None)
                m_Importers.Add(new MatterImporter(context));
            m_Importers.Add(new FeeImporter(context));
            m_Importers.Add(new FeeImpositionImporter(context));
            // These four activity-related importers are placed after the fee importers and before
            // the matter-dependent chat group.
            if (m_Context.MigrateActivities)
            {
                m_Importers.Add(new TimetableTemplateImporter(context));
                m_Importers.Add(new PlanningImporter(context));
                m_Importers.Add(new PeriodicityImporter(context));
                m_Importers.Add(new ActivityImporter(context));
            }
            // Client assets and the four chat importers run only with a matter filter.
            if (m_Context.MigrationMatterFilter != MigrationFilter.None)
            {
                m_Importers.Add(new ClientAssetImporter(context));
                m_Importers.Add(new ChatImporter(context));
                m_Importers.Add(new ChatMessageImporter(context));
                m_Importers.Add(new ChatParticipantImporter(context));
                m_Importers.Add(new ChatRecipientImporter(context));

            }
            m_Importers.Add(new StenoImporter(context));
            if (m_Context.MigrateRoles)
            {
                m_Importers.Add(new RoleImporter(context));
                m_Importers.Add(new FeaturePermissionImporter(context));
            }

            // The mapping importer is skipped when the source is web.
            if (!m_Context.IsSourceWeb)
                m_Importers.Add(new JaltetroMappingImporter(context));

            // The folder, document and document-import importers and the file copy generator come
            // last and only with a matter filter.
            if (m_Context.MigrationMatterFilter != MigrationFilter.None)
            {
                m_Importers.Add(new JaltetroFolderImporter(context));
                m_Importers.Add(new JaltetroDocImporter(context));
                m_Importers.Add(new JaltetroDocImportImporter(context));
                m_Importers.Add(new FileCopyGenerator(context));
            }
        }

        /// <summary>
        /// Importer selection happens only here, so flags on the context must be set before
        /// construction; changing them afterwards adds or removes no importers.
        /// </summary>
        public Migrator(MigrationContext context)
        {
            m_Context = context;
            CreateImporters(m_Context);
        }

        /// <summary>
        /// Convenience overload: wraps the two contexts in a new MigrationContext with false for
        /// its fourth argument, a default of 999 items per iteration, and sets ActivityCodePrefix
        /// through the object initializer.
        /// </summary>
        public Migrator(OBVATO.Core.DataObjects.Context from, OBVATO.Core.DataObjects.Context to, string activityCodePrefix = "", uint maxItemsPerIterations = 999, bool continueOnError = false)
            : this(new MigrationContext(from, to, maxItemsPerIterations, false, continueOnError) { ActivityCodePrefix = activityCodePrefix})
        {
        }

        /// <summary>
        /// Returns true only when preparation, every validation and every import that is run
        /// succeed; all failure paths jump to Finalize so cleanup still happens.
        /// </summary>
        public bool Migrate()
        {
            Log.Info("Transfering data...");

            // If preparation fails, the pause is skipped but Finalize still resumes the sync and
            // resets the table.
            bool success = BeforeMigrating();

            if (!success)
            {
                success = false;
                goto Finalize;
            }

            // Pause the AssigneeActorSync
            BTFilterAssigneeActor.PauseAssigneeActorSync(Context.ContextTo);

            // The loop doesn't stop at the first false result, so Validate is called on every
            // importer before deciding.
            foreach(var importer in m_Importers)
            {
                if (!importer.Validate())
                {
                    success = false;
                }
            }

            if (!success)
            {
                success = false;
                goto Finalize;
            }

            // counter only grows for importers that pass BeforeMigrating(importer); with 12
            // importers and one skipped, the last message reads 11/12.
            int counter = 0;
            int count = m_Importers.Count;
            foreach (var importer in m_Importers)
            {
                // Default hook returns true; a subclass returning false skips just that importer,
                // without marking failure.
                bool ok = BeforeMigrating(importer);

                if (!ok)
                {
                    continue;
                }

                Log.Info("Transferring {0} ({1}/{2})...", importer.Description,++counter, count);

                // The first failing importer ends the run; later importers are not attempted, and
                // AfterMigrating() still runs after the jump so the dropped indexes are recreated.
                if (!importer.Import())
                {
                    // HasError is recorded on the shared context as well as in the local result.
                    Context.HasError = true;
                    success = false;
                    goto Finalize;
                }

                // Called only after a successful Import, never for the importer that failed.
                AfterMigrating(importer);
            }

        // Reached after normal completion and from all three goto paths.
        Finalize:
            AfterMigrating();

            // Resume AssigneeActorSync
            BTFilterAssigneeActor.ResumeAssigneeActorSync(Context.ContextTo);

            // A reset failure only logs a warning; it doesn't change the returned result.
            var resetCode = BTFilterAssigneeActor.ResetAssigneeActorTable(Context.ContextTo);
            if (resetCode != OBVATO.Core.DataObjects.Status.cOk)
            {
                Log.Warn("Unable to reset filters.assignee_actor table. Please run SELECT filters.reset_assignee_actor() in the database.");
            }

            if (!success)
            { 
                Log.Error("Data tranfert failed!");
            }
            else
            {
                Log.Info("Data tranfert succeeded!");
            }

            return success;
        }

        /// <summary>
        /// Writes straight into the shared context; call it before Migrate so the value is in place
        /// when importers run.
        /// </summary>
        public void SetNumberPrefix(string prefix)
        {
            m_Context.NumberPrefix = prefix;
        }

        /// <summary>
        /// Same as above for the employee mapping file name.
        /// </summary>
        public void SetEmployeeMappingFile(string fileName)
        {
            m_Context.EmployeeMappingFile = fileName;
        }

        /// <summary>
        /// Order matters: the context must be valid and initialized before the index query, and
        /// FilterMatters must run before FilterActors, which reads MatterIds and EmployeeActorIds
        /// written by it.
        /// </summary>
        protected virtual bool BeforeMigrating()
        {
            bool success = true;

            if (!m_Context.IsValid())
                return false;

            if (!m_Context.Initialize())
                return false;

            // Indexes are dropped only when the script query succeeded; the result of the drop
            // itself is not checked.
            if (CreateIndexScripts())
            {
                RunScript(m_DeleteIndexesScript, Context.ContextTo);
            }

            // Both filters run only with a matter filter; the first failure stops preparation.
            if (m_Context.MigrationMatterFilter != MigrationFilter.None)
            {
                success = FilterMatters();

                if (!success)
                    return success;

                success = FilterActors();

                if (!success)
                    return success;
            }

            return success;
        }


        /// <summary>
        /// Per-importer hook called before each import; the base version lets every importer run.
        /// </summary>
        protected virtual bool BeforeMigrating(IImporter importer)
        {
            return true;
        }

        /// <summary>
        /// Per-importer hook called after each successful import; empty in the base class.
        /// </summary>
        protected virtual void AfterMigrating(IImporter importer)
        {

        }

        /// <summary>
        /// Runs the recreate script saved by CreateIndexScripts; a blank or null script is skipped,
        /// and a failed run is logged but doesn't change Migrate's result.
        /// </summary>
        protected virtual void AfterMigrating()
        {
            if (!string.IsNullOrWhiteSpace(m_CreateIndexesScript))
            {
                if (!RunScript(m_CreateIndexesScript, Context.ContextTo))
                {
                    Log.Error("Unable to recreate indexes");
                }
            }
        }

        /// <summary>
        /// Exposes the shared context to subclasses.
        /// </summary>
        protected MigrationContext Context
        {
            get
            {
                return m_Context;
            }
        }

        /// <summary>
        /// Read-only view of the importer list for subclasses, in run order.
        /// </summary>
        protected IEnumerable<IImporter> Importers
        {
            get
            {
                return m_Importers;
            }
        }

        /// <summary>
        /// Builds both index scripts from the target database and stores them in the fields;
        /// returns false and leaves the fields unchanged if the query throws.
        /// </summary>
        private bool CreateIndexScripts()
        {
            // For each non-primary index in schema indexed_data, returns its definition with "
            // INDEX " rewritten, e.g. CREATE INDEX ix ON indexed_data.t ... becomes CREATE INDEX
            // IF NOT EXISTS ix ON indexed_data.t ...;, so recreating an index that still exists
            // doesn't fail, plus a DROP INDEX schema.name; line.
            const string cSqlScript = @"SELECT replace(pg_get_indexdef(idx.indexrelid), ' INDEX ', ' INDEX IF NOT EXISTS ') || ';' as createscipt,
                            'DROP INDEX ' || ns.nspname || '.' || i.relname ||';' as deletescript
                            FROM
                            pg_index as idx

                            JOIN pg_class as i
                            ON i.oid = idx.indexrelid

                            JOIN
                            pg_am as am
                            ON i.relam = am.oid

                            JOIN pg_namespace as ns
                            ON ns.oid = i.relnamespace
                            AND ns.nspname = 'indexed_data'

                            where not idx.indisprimary;";

            bool success = false;
            var create = new StringBuilder();
            var delete = new StringBuilder();

            var storageReference = Context.ContextTo.Storage.NewReference();

            try
            {
                storageReference.Open(true);
                using (var command = storageReference.Storage.CreateCommand())
                {
                    command.CommandText = cSqlScript;
                    using (var dbReader = command.ExecuteReader())
                    {
                        // With no rows both builders stay empty, the scripts become empty strings
                        // and success is still true; RunScript then returns false for the blank
                        // drop script.
                        if (dbReader.HasRows)
                        {
                            while (dbReader.Read())
                            {
                                // Column 0 and column 1 come from the same row, so line n of each
                                // script refers to the same index.
                                create.AppendLine(dbReader[0].CastTo<string>());
                                delete.AppendLine(dbReader[1].CastTo<string>());
                            }
                        }
                    }
                }

                storageReference.Close();
                m_CreateIndexesScript = create.ToString();
                m_DeleteIndexesScript = delete.ToString();
                success = true;
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                Log.Error("Unable to create index scripts.");
            }

            return success;

        }

        /// <summary>
        /// Sends the whole multi-line script as one command text in a single ExecuteNonQuery; a
        /// blank script returns false without opening storage, and any exception is logged and
        /// reported as false.
        /// </summary>
        private bool RunScript(string script, Context context)
        {
            if (string.IsNullOrWhiteSpace(script))
                return false;


            bool success = false;

            var storageReference = context.Storage.NewReference();

            try
            {
                storageReference.Open(true);
                using (var command = storageReference.Storage.CreateCommand())
                {
                    command.CommandText = script;
                    command.ExecuteNonQuery();
                    success = true;
                }

                storageReference.Close();
            }
            catch(Exception exception)
            {
                Log.Error(exception);
            }

            return success;

        }

        /// <summary>
        /// FromList reads matter numbers from a file; every other non-None filter value selects
        /// matters by responsible employees.
        /// </summary>
        private bool FilterMatters()
        {
            if(m_Context.MigrationMatterFilter == MigrationFilter.FromList)
            {
                return FilterMatters(m_Context.MatterNumbersFilePath);
            }

            return FilterMatters(m_Context.ResponsibleEmployees);
        }

        /// <summary>
        /// Takes the chosen employee actor ids, loads matter-actor index rows where one of them
        /// holds one of four responsible roles, and stores the resulting matter ids in MatterIds;
        /// returns false on a failed load, no rows or an exception.
        /// </summary>
        private bool FilterMatters(List<int> responsibleEmployee)
        {
            bool success = true;

            try
            {
                if (m_Context.MigrateAllEmployee)
                {
                    m_Context.EmployeeActorIds = GetEmployeeActords();
                }
                else
                {
                    // Duplicates are removed, e.g. [5, 5, 7] becomes [5, 7].
                    m_Context.EmployeeActorIds = responsibleEmployee.ToHashSet().ToArray();
                }


                // Role items are looked up in the source context by system id; if a lookup gives
                // null, the .Id access below throws and the catch turns it into false.
                var swa = BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.MatterResponsible, ClassificationSystemIds.IntervenorRole, Context.ContextFrom);
                var growa = BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.ClientResponsible, ClassificationSystemIds.IntervenorRole, Context.ContextFrom);
                var spwa = BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.SupplierResponsible, ClassificationSystemIds.IntervenorRole, Context.ContextFrom);
                var emwa = BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Employee, ClassificationSystemIds.IntervenorRole, Context.ContextFrom);

                int[] responsibleRoleWorkAdriceIds = new int[]
                {
                    swa.Id,
                    growa.Id,
                    spwa.Id,
                    emwa.Id
                };

                var criteria = new Criteria();
                // The actor condition always uses the passed list, even when EmployeeActorIds was
                // set to every employee above.
                criteria.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, responsibleEmployee.ToHashSet().ToArray(), Criterion.Operators.In));
                criteria.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds, responsibleRoleWorkAdriceIds, Criterion.Operators.Contains));

                var indexedMatterActors = new IndexedMatterActorCollection(Context.ContextFrom);
                var status = indexedMatterActors.Load(criteria);
                if(status != Status.cOk)
                {
                    return false;
                }

                // No row matching both conditions is treated as an error, not as an empty
                // migration.
                if(indexedMatterActors.Count == 0)
                {
                    Log.Error("There is no matter associated to the selected employee(s).");
                    return false;
                }

                // With suppliers migrated, every distinct matter id from the rows is kept as is.
                if(m_Context.MigrateSuppliers)
                {
                    m_Context.MatterIds = indexedMatterActors.Select(x => x.MatterId).ToHashSet().ToArray();
                }
                else
                {
                    // Otherwise the matters are reloaded so that those of the matter type with
                    // system id 14 can be dropped with a NotIn condition.
                    int[] mids = indexedMatterActors.Select(x => x.MatterId).ToHashSet().ToArray();
                    if(mids.Length > 0)
                    {
                        MatterCollection matters = new MatterCollection(m_Context.ContextFrom);

                        var keeptMatterTypes = new List<int>();
                        
                        if(!m_Context.MigrateSuppliers)
                        {
                            keeptMatterTypes.Add(BTClassification.GetClassificationItemBySystemId(14, OBVATO.Classes.ClassificationSystemIds.MatterTypes, Context.ContextFrom).Id);
                        }
                        criteria = new Criteria();
                        if (keeptMatterTypes.Count > 0)
                        {
                            criteria.Add(new Criterion(MatterEntity.Matter, MatterAttributes.MatterTypeClassificationId, keeptMatterTypes.ToArray(), Criterion.Operators.NotIn));
                        }
                        criteria.Add(new Criterion(MatterEntity.Matter, StandardAttributes.Id, mids, Criterion.Operators.In));

                        status = matters.Load(criteria);
                        if(status != Status.cOk)
                        {
                            return false;
                        }

                        // MatterIds becomes only the matters that passed the type filter; this can
                        // be empty without returning false.
                        m_Context.MatterIds = matters.Select(x => x.Id).ToArray();
                    }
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
        /// Distinct actor ids of every employee in the source context, loaded with no criteria.
        /// </summary>
        private int[] GetEmployeeActords()
        {
            EmployeeCollection employees = new EmployeeCollection(m_Context.ContextFrom);
            var ids = employees.GetIds(EmployeeAttributes.ActorId, null, true);
            return ids.ToHashSet().ToArray();
        }

        /// <summary>
        /// Reads one matter number per line, passes each through Unquote, resolves them to matter
        /// ids, then widens the set with matters of the involved employees; returns false for an
        /// empty file, no known number, a failed load or an exception.
        /// </summary>
        private bool FilterMatters(string matterFilePath)
        {
            bool success = true;

            try
            {
                var matterNumbers = File.ReadAllLines(matterFilePath).Select(x => x.Unquote()).ToArray();
                if (matterNumbers.Length == 0)
                {
                    Log.Error("{0} does not contains any matter number.", matterFilePath);
                    return false;
                }

                MatterCollection matters = new MatterCollection(m_Context.ContextFrom);
                // Unknown numbers are dropped silently; only a file with no known number at all is
                // an error.
                List<int> matterIds = matters.GetIds(StandardAttributes.Id, new Criterion(MatterEntity.Matter, MatterAttributes.Number, matterNumbers, Criterion.Operators.In), true);
                if (matterIds.Count == 0)
                {
                    Log.Error("{0} does not contains any known matter number.", matterFilePath);
                    return false;
                }

                var hashSet = matterIds.ToHashSet();

                // Five roles here, one more than the employee-based filter: it also accepts
                // EmployeeInvolvedInMatter.
                int[] responsibleRoleWorkAdriceIds = new int[]
                {
                    BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.MatterResponsible, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                    BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.ClientResponsible, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                    BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.SupplierResponsible, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                    BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Employee, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                    BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.EmployeeInvolvedInMatter, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id
                };

                var criteria = new Criteria();
                criteria.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, hashSet.ToArray(), Criterion.Operators.In));
                criteria.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds, responsibleRoleWorkAdriceIds, Criterion.Operators.Contains));

                var indexedMatterActors = new IndexedMatterActorCollection(Context.ContextFrom);
                var status = indexedMatterActors.Load(criteria);
                if (status != Status.cOk)
                {
                    Log.Error("Unable to load indexed matter actors.", matterFilePath);
                    return false;
                }

                // Without MigrateAllEmployee, the employee set is every distinct actor holding one
                // of the five roles on the listed matters.
                if(m_Context.MigrateAllEmployee)
                {
                    m_Context.EmployeeActorIds = GetEmployeeActords();
                }
                else
                {
                    Context.EmployeeActorIds = indexedMatterActors.Select(x => x.ActorId).ToHashSet().ToArray();
                }

                // Union of the listed matters and the employees' matters. Example: file gives {10,
                // 11}; an employee actor is on {11, 20} and 20 passes the type check, so MatterIds
                // becomes {10, 11, 20}.
                hashSet.AddRange(GetEmployeeMatterIds(Context.EmployeeActorIds));
                Context.MatterIds = hashSet.ToArray();
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                success = false;
            }

            return success;
        }


        /// <summary>
        /// Two steps: find matters where the given actors hold the Employee role, then keep only
        /// those whose indexed type system id is 18.
        /// </summary>
        private IEnumerable<int> GetEmployeeMatterIds(int[] employeeActorIds)
        {
            int[] responsibleRoleWorkAdriceIds = new int[]
                                            {
                                            BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Employee, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id
                                            };

            var criteria = new Criteria();
            criteria.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.ActorId, employeeActorIds, Criterion.Operators.In));
            criteria.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds, responsibleRoleWorkAdriceIds, Criterion.Operators.Contains));

            var indexedMatterActors = new IndexedMatterActorCollection(Context.ContextFrom);
            var ids = indexedMatterActors.GetIds(IndexedMatterActorAttributes.MatterId, criteria, true);
            // Returns the empty result at once, so no second query runs with an empty id list.
            if (ids.Any() == false)
                return ids;

            var criteria2 = new Criteria().Add(new Criterion(IndexedDataEntity.Matter, StandardAttributes.Id, ids.ToArray(), Criterion.Operators.In), Criteria.LogicalOperartors.And)
                                            .Add(new Criterion(IndexedDataEntity.Matter, IndexedMatterAttributes.TypeSystemId, 18, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);

            var indexedMatters = new IndexedMatterCollection(Context.ContextFrom);
            return indexedMatters.GetIds(StandardAttributes.Id, criteria2, true);

        }
        /// <summary>
        /// Builds the actor set from matter-actor rows on the filtered matters, adds employees,
        /// then widens it through clients, suppliers, contacts and corporation links in place.
        /// </summary>
        private bool FilterActors()
        {
            bool success = true;

            try
            {
                // matters
                var criteria = new Criteria();
                criteria.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, m_Context.MatterIds, Criterion.Operators.In));

                // Without intervenors, rows are narrowed: the six-role condition, then AND the
                // group matching relation types {2} or {2, 3}, then OR the group matching neither;
                // how the groups nest is decided by Criteria from this call order.
                if (!m_Context.MigrateIntervenors)
                {
                    var clientCriteria = new Criteria();
                    int[] responsibleRoleWorkAdriceIds = new int[]
                    {
                            BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Client, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                            BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Supplier, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                            BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.MatterResponsible, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                            BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.ClientResponsible, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                            BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Employee, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id,
                            BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.EmployeeInvolvedInMatter, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id
                    };
                    clientCriteria.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds, responsibleRoleWorkAdriceIds, Criterion.Operators.Contains));

                    // only filter for client and supllier creation
                    var criteria2 = new Criteria().Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationTypes, new int[] { 2 }, Criterion.Operators.Equal))
                                                    .Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationTypes, new int[] { 2, 3 }, Criterion.Operators.Equal), Criteria.LogicalOperartors.Or);
                    clientCriteria.Add(criteria2, Criteria.LogicalOperartors.And);

                    var criteria3 = new Criteria().Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationTypes, new int[] { 2 }, Criterion.Operators.NotEqual))
                                                   .Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationTypes, new int[] { 2, 3 }, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
                    clientCriteria.Add(criteria3, Criteria.LogicalOperartors.Or);

                    criteria.Add(clientCriteria, Criteria.LogicalOperartors.And);
                }



                // load IndexedMatterActor and then filter actors
                var indexedMatterActors = new IndexedMatterActorCollection(Context.ContextFrom);
                var status = indexedMatterActors.Load(criteria);
                if (status != Status.cOk)
                    return success;

                // Distinct actor ids from the rows, plus every employee actor id from the matter
                // filter.
                var actorIds = indexedMatterActors.Select(x => x.ActorId).ToHashSet();
                actorIds.AddRange(Context.EmployeeActorIds);

                // All four helpers add to the same set; contacts run after clients and suppliers
                // so contacts of bill-to and report-to actors are followed, and corporation lookup
                // runs last so it sees those contacts.
                FilterClients(actorIds);
                FilterSuppliers(actorIds);
                FilterContacts(actorIds);
                FilterCorpoInfo(actorIds);
                // With MigrateAllActors the computed set is not stored, though the helpers above
                // still set ClientActorIds and CorpoInfoIds.
                if (!m_Context.MigrateAllActors)
                {
                    m_Context.ActorIds = actorIds.ToArray();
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
        /// Sets ClientActorIds and adds those clients plus their bill-to and report-to actors to
        /// the shared set.
        /// </summary>
        private bool FilterClients(HashSet<int> actorIds)
        {
            bool success = true;

            try
            {
                // Default path: clients are actors holding the Client role on the filtered
                // matters.
                if (!m_Context.MigrateAllClients)
                {
                    int[] clientRoleWorkAdriceIds = new int[]
                    {
                            BTClassification.GetClassificationItemBySystemId(IntervenorRoleSystemIds.Client, ClassificationSystemIds.IntervenorRole, Context.ContextFrom).Id
                    };

                    var criteria = new Criteria();
                    criteria.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.RelationClassItemIds, clientRoleWorkAdriceIds, Criterion.Operators.Contains));
                    criteria.Add(new Criterion(IndexedDataEntity.MatterActor, IndexedMatterActorAttributes.MatterId, m_Context.MatterIds, Criterion.Operators.In));

                    // load indexed matter actor that are Clients
                    var indexedMatterActors = new IndexedMatterActorCollection(Context.ContextFrom);
                    var status = indexedMatterActors.Load(criteria);
                    if (status != Status.cOk)
                        return success;

                    var hashSet = indexedMatterActors.Select(x => x.ActorId).ToHashSet();

                    Context.ClientActorIds = hashSet.ToArray();
                }
                else
                {
                    // With MigrateAllClients, every client actor in the source is taken,
                    // regardless of matters.
                    var clients = new ClientBOCollection(m_Context.ContextFrom);
                    Context.ClientActorIds = clients.GetIds(ClientBOAttributes.ActorId, null, true).ToArray();
                }

                actorIds.AddRange(Context.ClientActorIds);

                var matterClients = new ClientBOCollection(m_Context.ContextFrom);
                var matterClientIdsCriteria = new Criteria();
                // Bill-to and report-to ids are read from the client records whose actor is in
                // ClientActorIds.
                matterClientIdsCriteria.Add(new Criterion(MatterEntity.ClientBO, ClientBOAttributes.ActorId, Context.ClientActorIds, Criterion.Operators.In));

                var list = matterClients.GetIds(ClientBOAttributes.BillTo, matterClientIdsCriteria, true);
                if(list != null)
                {
                    actorIds.AddRange(list);
                }

                var list1 = matterClients.GetIds(ClientBOAttributes.ReportTo, matterClientIdsCriteria, true);
                if (list1 != null)
                {
                    actorIds.AddRange(list1);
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
        /// With MigrateSuppliers, adds every supplier actor and its report-to and bill-to actors,
        /// with no matter condition; otherwise adds nothing.
        /// </summary>
        private bool FilterSuppliers(HashSet<int> actorIds)
        {
            bool success = true;

            try
            {
                if (m_Context.MigrateSuppliers)
                {
                    var suppliers = new SupplierBOCollection(m_Context.ContextFrom);
                    var ids = suppliers.GetIds(SupplierBOAttributes.ActorId, null, true);
                    if (ids != null)
                    {
                        actorIds.AddRange(ids);
                    }

                    var ids1 = suppliers.GetIds(SupplierBOAttributes.ReportTo, null, true);
                    if (ids1 != null)
                    {
                        actorIds.AddRange(ids1);
                    }

                    var ids2 = suppliers.GetIds(SupplierBOAttributes.BillTo, null, true);
                    if (ids2 != null)
                    {
                        actorIds.AddRange(ids2);
                    }
                }
            }
            catch(Exception exception)
            {
                Log.Error(exception);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Follows contact-of links level by level until a round adds no new id. Example: {1} has
        /// contacts {4, 5}, 4 has contact {9}, 9 has none: the set grows to {1, 4, 5, 9} and the
        /// loop ends, so mutual contacts can't loop forever.
        /// </summary>
        private bool FilterContacts(HashSet<int> actorIds)
        {
            bool success = true;

            try
            {
                var parentHashSet = new HashSet<int>(actorIds);
                bool added = false;
                do
                {
                    var contacts = new ContactCollection(m_Context.ContextFrom);
                    var contactActorIds = contacts.GetIds(ContactAttributes.ActorId, new Criterion(BusinessEntity.Contact, ContactAttributes.ContactOfId, parentHashSet.ToArray(), Criterion.Operators.In), true);
                    if(contactActorIds != null && contactActorIds.Count > 0)
                    {
                        var count = actorIds.Count;
                        actorIds.AddRange(contactActorIds);
                        // Growth is measured by set size, so a round whose contacts are all known
                        // already ends the loop.
                        added = (count != actorIds.Count);
                        if(added)
                        {
                            // The next round queries all contacts found in this round, including
                            // ones already in the set.
                            parentHashSet = contactActorIds.ToHashSet();
                        }
                    }
                    else
                    {
                        added = false;
                    }
                } 
                while (added);
            }
            catch(Exception exception)
            {
                Log.Error(exception);
                success = false;
            }

            return success;
        }


        /// <summary>
        /// Adds the company id of each physical actor in the set, in place.
        /// </summary>
        private bool FilterCompany(HashSet<int> actorIds)
        {
            bool success = true;

            try
            {
                var companies = new ActorCollection(m_Context.ContextFrom);
                var id = companies.GetIds(PhysicalActorAttributes.CompanyId, new Criterion(BusinessEntity.PhysicalActor, StandardAttributes.Id, actorIds.ToArray(), Criterion.Operators.In), true);
                if(id != null)
                {
                    actorIds.AddRange(id);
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
        /// Collects corporation info ids owned by actors in the set, following their linked actors
        /// recursively, and stores the ids in CorpoInfoIds.
        /// </summary>
        private bool FilterCorpoInfo(HashSet<int> actorIds)
        {
            bool success = true;

            try
            {
                var corpoIds = new HashSet<int>();
                // The same set is passed as the ids to look up and as the accumulator; its ids are
                // copied to an array before any are added.
                GetCorpos(actorIds, actorIds, corpoIds);
                m_Context.CorpoInfoIds = corpoIds.ToArray();
            }
            catch (Exception exception)
            {
                Log.Error(exception);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Finds corporations of the given actors, then adds their related actors; banks and
        /// accountants call back here for new actors, so this recursion ends when no new actor
        /// appears.
        /// </summary>
        private void GetCorpos(IEnumerable<int> actorIds, HashSet<int> uniqueActorIds, HashSet<int> uniqueCorpoIds)
        {
            GetCorpoInfoIds(uniqueCorpoIds, actorIds);
            if(uniqueCorpoIds.Count > 0)
            {
               GetCorpoInfoRelatedActorIds(uniqueCorpoIds, uniqueActorIds);
            }
        }

        private void GetCorpoInfoIds(HashSet<int> corpoIds, IEnumerable<int> actorIds)
        {
            var corpoCollection = new CorporationInfoCollection(m_Context.ContextFrom);
            var ids = corpoCollection.GetIds(StandardAttributes.Id, new Criterion(CorporateEntities.CorporationInfo, CorporationInfoAttributes.ActorId, actorIds.ToArray(), Criterion.Operators.In), true);
            if (ids == null || ids.Count == 0)
                return;

            corpoIds.AddRange(ids);
        }

        /// <summary>
        /// Each lookup uses every corporation id gathered so far, and the set may grow between
        /// these four calls.
        /// </summary>
        private void GetCorpoInfoRelatedActorIds(HashSet<int> corpoIds, HashSet<int> actorIds)
        {
            GetCorpoActors(corpoIds, actorIds);
            GetIncorporators(corpoIds, actorIds);
            GetBanks(corpoIds, actorIds);
            GetAccountants(corpoIds, actorIds);
        }

        /// <summary>
        /// Adds accountant firms and then accountant contacts of the corporations; firms not yet in
        /// the set get their own corporations looked up first, so the contact query sees the
        /// enlarged corporation set.
        /// </summary>
        private void GetAccountants(HashSet<int> corpoIds, HashSet<int> actorIds)
        {
            var accountantCollection = new AccountantCollection(m_Context.ContextFrom);
            var ids = accountantCollection.GetIds(AccountantAttributes.AccountantFirmId, new Criterion(CorporateEntities.Accountant, AccountantAttributes.CorporationId, corpoIds.ToArray(), Criterion.Operators.In), true);
            if(ids == null)
            {
                return;
            }

            // Computed before AddRange, since afterwards no id would count as new; each actor
            // triggers recursion at most once.
            var deltaActorIds = ids.Where(x => !actorIds.Contains(x)).ToArray();

            actorIds.AddRange(ids);

            if(deltaActorIds.Length > 0)
            {
                GetCorpos(deltaActorIds, actorIds, corpoIds);
            }

            ids = accountantCollection.GetIds(AccountantAttributes.ContactId, new Criterion(CorporateEntities.Accountant, AccountantAttributes.CorporationId, corpoIds.ToArray(), Criterion.Operators.In), true);
            if (ids == null)
            {
                return;
            }

            actorIds.AddRange(ids);
        }

        /// <summary>
        /// Same pattern as accountants for bank ids and bank contacts of the corporations.
        /// </summary>
        private void GetBanks(HashSet<int> corpoIds, HashSet<int> actorIds)
        {
            var bankCollection = new BankInfoCollection(m_Context.ContextFrom);
            var ids = bankCollection.GetIds(BankInfoAttributes.BankId, new Criterion(CorporateEntities.BankInfo, BankInfoAttributes.CorporationId, corpoIds.ToArray(), Criterion.Operators.In), true);
            if (ids == null)
            {
                return;
            }

            var deltaActorIds = ids.Where(x => !actorIds.Contains(x)).ToArray();

            actorIds.AddRange(ids);

            if (deltaActorIds.Length > 0)
            {
                GetCorpos(deltaActorIds, actorIds, corpoIds);
            }

            ids = bankCollection.GetIds(BankInfoAttributes.ContactId, new Criterion(CorporateEntities.BankInfo, BankInfoAttributes.CorporationId, corpoIds.ToArray(), Criterion.Operators.In), true);
            if (ids == null)
            {
                return;
            }

            actorIds.AddRange(ids);
        }

        /// <summary>
        /// Adds incorporator actors of the corporations; no recursion.
        /// </summary>
        private void GetIncorporators(HashSet<int> corpoIds, HashSet<int> actorIds)
        {
            var incorporatorCollection = new IncorporatorCollection(m_Context.ContextFrom);
            var ids = incorporatorCollection.GetIds(IncorporatorAttributes.ActorId, new Criterion(CorporateEntities.Incorporator, IncorporatorAttributes.CorporateId, corpoIds.ToArray(), Criterion.Operators.In), true);
            if (ids == null)
            {
                return;
            }

            actorIds.AddRange(ids);
        }

        /// <summary>
        /// Adds actors linked to the corporations through CorpoActor records; no recursion.
        /// </summary>
        private void GetCorpoActors(HashSet<int> corpoIds, HashSet<int> actorIds)
        {
            var collection = new CorpoActorCollection(m_Context.ContextFrom);
            var ids = collection.GetIds(CorpoActorAttributes.ActorId, new Criterion(CorporateEntities.CorpoActor, CorpoActorAttributes.CorporationId, corpoIds.ToArray(), Criterion.Operators.In), true);
            if(ids == null)
            {
                return;
            }

            actorIds.AddRange(ids);
        }

        /// <summary>
        /// Creates the logger named Migrator on first use and reuses it afterwards.
        /// </summary>
        private OBVATO.Utilities.Logging.Logger Log
        {
            get
            {
                return m_logger ?? (m_logger = OBVATO.Utilities.Logging.Logger.GetLogger("Migrator"));
            }
        }

        OBVATO.Utilities.Logging.Logger m_logger;
    }
}
