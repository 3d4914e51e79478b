/*
 * Holds the source and destination contexts, the run options and the shared id mappings for one
 * migration run, which importers read and fill as they go. IsValid checks the option combinations
 * and logs every problem before returning rather than stopping at the first. Initialize must run
 * before anything needs holiday or employee mappings: it maps statutory holidays by SystemId,
 * then, when an employee mapping file exists, maps employees and their actors by display name.
 * Mappings and MaxItemsPerIterations are built or defaulted on first read, so an instance made
 * with the parameterless constructor still has both.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.ImportExport
{
    public class MigrationContext
    {
        /// <summary>
        /// Created on the first read of Mappings and then shared by every caller that uses this
        /// context.
        /// </summary>
        private MigrationMappings m_Mappings;
        /// <summary>
        /// Nullable so the getter can tell an unset value from an explicit one and fall back to
        /// 999.
        /// </summary>
        private uint? m_MaxItemsPerIterations;
        private Logger m_logger;

        /// <summary>
        /// Set by importers when an item fails; with ContinueOnError the run goes on and this flag
        /// keeps the failure visible to the caller.
        /// </summary>
        public bool HasError { get; set; }

        /// <summary>
        /// The source context
        /// </summary>
        public Context ContextFrom { get; set; }
        /// <summary>
        /// Drives the context destination and view->edit mode transition
        /// </summary>
        public Context ContextTo { get; set; }

        /// <summary>
        /// Puts the destination context into migration mode as a side effect; the parameterless
        /// constructor does not, so callers using it must set the mode themselves.
        /// </summary>
        public MigrationContext(Context from, Context to, uint maxItemsPerIterations = 999, bool keepIdMappings = false, bool continueOnError = false)
        {
            ContextFrom = from;
            ContextTo = to;

            to.Mode = ContextMode.Migration;

            // set defaults
            ContinueOnError = continueOnError;
            MaxItemsPerIterations = maxItemsPerIterations;
            KeepIdMappings = keepIdMappings;
        }

        /// <summary>
        /// Leaves the destination mode and all options untouched; MaxItemsPerIterations still reads
        /// 999 through its getter.
        /// </summary>
        public MigrationContext()
        {
        }

        public MigrationMappings Mappings
        {
            get
            {
                // lazy instantiation
                if (m_Mappings == null)
                {
                    m_Mappings = new MigrationMappings();
                }

                return m_Mappings;
            }
        }

        public uint MaxItemsPerIterations
        {
            get
            {
                // Covers the parameterless constructor, which never sets the value; the other
                // constructor also defaults to 999, so both agree unless a caller passes another
                // number.
                if (!m_MaxItemsPerIterations.HasValue)
                    m_MaxItemsPerIterations = 999;

                return m_MaxItemsPerIterations.GetValueOrDefault();
            }

            set
            {
                m_MaxItemsPerIterations = value;
            }
        }

        public bool ShowProgress
        {
            get
            {
                return true;
            }
        }

        public bool IsValid()
        {
            // Every check runs and logs its own error, so one call reports all invalid settings;
            // rc only records whether any check failed.
            bool rc = true;
            if (ContextFrom == null)
            {
                Log.Error("Source context is not defined!");
                rc = false;
            }

            if (ContextTo == null)
            {
                Log.Error("Destination context is not defined!");
                rc = false;
            }

            if (MigrationMatterFilter == MigrationFilter.FromResponsibleEmployee)
            {
                if (ResponsibleEmployees == null || ResponsibleEmployees.Count == 0)
                {
                    Log.Error("No responsible employee is selected!");
                    rc = false;
                }
            }

            if (MigrationMatterFilter == MigrationFilter.FromList)
            {
                // The file must exist when validation runs, not just be named.
                if (string.IsNullOrWhiteSpace(MatterNumbersFilePath) || !File.Exists(MatterNumbersFilePath))
                {
                    Log.Error("No matter numbers file is selected!");
                    rc = false;
                }
            }

            // A non-web source needs JCDocumentsFilePath; a web source does not.
            if (!IsSourceWeb && string.IsNullOrWhiteSpace(JCDocumentsFilePath))
            {
                Log.Error("No file describing the GED is selected!");
                rc = false;
            }

            // Any matter filter other than None requires MigrateClients to be true.
            if(!MigrateClients && !MigrationMatterFilter.Equals(MigrationFilter.None))
            {
                Log.Error("Cannot unselect clients if migrating matters!");
                rc = false;
            }

            return rc;
        }

        /// <summary>
        /// Should error in the process lead to abort or
        /// error should be logged and process should continue
        /// </summary>
        public bool ContinueOnError { get; set; }

        /// <summary>
        /// keeps ids as they are in the mappings table
        /// </summary>
        public bool KeepIdMappings { get; set; }

        public string NumberPrefix { get; set; }
        public string ActivityCodePrefix { get; set; }
        public bool UseSourceNumbers { get; set; }
        public string EmployeeMappingFile { get; set; }
        public bool MigrateActivities { get; set; }
        public bool MigrateActivityDefs { get; set; }
        public bool MigrateMatterNotes { get; set; }
        public bool MigrateIntervenors { get; set; }
        public bool MigrateGLAccounts { get; set; }

        public MigrationFilter MigrationMatterFilter { get; set; }
        public string MatterNumbersFilePath { get; set; }
        /// <summary>
        /// Must hold at least one id when MigrationMatterFilter is FromResponsibleEmployee, or
        /// IsValid fails.
        /// </summary>
        public List<int> ResponsibleEmployees { get; set; }
        public int[] MatterIds { get; set; }

        public int[] ActorIds { get; internal set; }
        public int[] CorpoInfoIds { get; internal set; }
        public int[] ClientActorIds { get; internal set; }
        /// <summary>
        /// When non-empty, this array limits which responsible ids ResponsibleCanBeImported
        /// accepts.
        /// </summary>
        public int[] EmployeeActorIds { get; internal set; }

        public bool MigrateTECOnly { get; set; }
        public bool MigrateAllEmployee { get; set; }
        public bool MigrateSuppliers { get; set; }
        public bool IsSourceWeb { get; set; }
        public bool IsDestinationWeb { get; set; }
        public string CopyFilePath { get; set; }
        public string JCDocumentsFilePath { get; set; }
        public bool MigrateClients { get; set; }
        public bool MigrateAllClients { get; set; }
        public bool MigrateAllActors { get; set; }
        public bool MigrateInfoBurreau { get; set; }

        public bool UseSuppliersSourceNumbers { get; set; }
        public string ProfilePrefix { get; set; }
        public bool MigrateRoles { get; set; }

        /// <summary>
        /// Holidays are mapped first and a failure there skips employee mapping; the result is
        /// false if either step fails.
        /// </summary>
        public bool Initialize()
        {
            // map the holidays
            if (!MapHolidays())
                return false;

            // map the employees
            return MapEmployees();
        }

        public bool ResponsibleCanBeImported(int responsibleId)
        {
            // A null or empty array accepts any responsible id; otherwise only ids in the array
            // pass.
            if (EmployeeActorIds != null && EmployeeActorIds.Length > 0)
                return EmployeeActorIds.Contains(responsibleId);

            return true;
        }

        private bool MapHolidays()
        {
            var holidaysFrom = new StatutoryHolidaysCollection(ContextFrom);
            // A failed load on either side ends holiday mapping with false before any entry is
            // added.
            var status = holidaysFrom.Load();
            if (status != Status.Ok)
                return false;

            var holidaysTo = new StatutoryHolidaysCollection(ContextTo);
            status = holidaysTo.Load();
            if (status != Status.Ok)
                return false;

            // Only holidays whose SystemId also exists in the destination are mapped; others are
            // skipped without error, so the table may hold fewer entries than the source.
            foreach (var holidayFrom in holidaysFrom)
            {
                var holidayTo = holidaysTo.FirstOrDefault(x => x.SystemId == holidayFrom.SystemId);
                if (holidayTo != null)
                {
                    Mappings.HolidaysMapping.Add(holidayFrom.Id, holidayTo.Id);
                }
            }

            return true;
        }

        private bool MapEmployees()
        {
            // skip if no mapping file
            if (string.IsNullOrWhiteSpace(EmployeeMappingFile) || !File.Exists(EmployeeMappingFile))
                return true;

            var employeeFrom = new EmployeeCollection(ContextFrom);
            var status = employeeFrom.Load();
            if (status != Status.Ok)
                return false;

            var employeeTo = new EmployeeCollection(ContextTo);
            status = employeeTo.Load();
            if (status != Status.Ok)
                return false;

            // Column 0 of each row is read as the source display name and column 1 as the
            // destination one, both compared case-insensitively with the invariant culture.
            var mapping = ReadMappingFile(EmployeeMappingFile);

            foreach (var row in mapping)
            {
                var fromName = row[0];
                var toName = row[1];

                // check source
                var emloyeeFrom = employeeFrom.FirstOrDefault(x => x.Actor.DisplayName.Equals(fromName, StringComparison.InvariantCultureIgnoreCase));
                // A name missing on either side ends the whole mapping with false; rows handled
                // before it stay in the mappings.
                if (emloyeeFrom == null)
                {
                    Log.Error("{0} is not an employee in the source database.", fromName);
                    return false;
                }

                // check destination
                var emloyeeTo = employeeTo.FirstOrDefault(x => x.Actor.DisplayName.Equals(toName, StringComparison.InvariantCultureIgnoreCase));
                if (emloyeeTo == null)
                {
                    Log.Error("{0} is not an employee in the destination database.", toName);
                    return false;
                }

                // Both the employee id and its actor id are mapped; two rows that resolve to the
                // same source employee make Add throw ArgumentException.
                Mappings.EmployeeMapping.Add(emloyeeFrom.Id, emloyeeTo.Id);
                Mappings.ActorMapping.Add(emloyeeFrom.ActorId, emloyeeTo.ActorId);
            }

            return true;
        }

        private IEnumerable<CsvRow> ReadMappingFile(string mappingFile)
        {
            List<CsvRow> rows = new List<CsvRow>();

            // Reads the file as UTF-8 with semicolon separators until ReadRow returns null,
            // collecting every row before any is matched.
            using (var csvReader = new CsvReader(EmployeeMappingFile, false, Encoding.GetEncoding("UTF-8"), ';'))
            {
                CsvRow currentRow = null;
                do
                {
                    currentRow = csvReader.ReadRow();
                    if (currentRow != null)
                    {
                        rows.Add(currentRow);
                    }

                } while (currentRow != null);
            }

            return rows;
        }

        /// <summary>
        /// Logger is created on first use and cached in m_logger.
        /// </summary>
        private Logger Log => m_logger ?? (m_logger = Logger.GetLogger("MigrationContext"));
    }
}
