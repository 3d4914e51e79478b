using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.Types;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// One version of a named database schema ("base", "business"...). Its parent is the previous
    /// version of the same name and its dependencies are versions of other schemas that must be in
    /// place first; both are named by class name and resolved through SchemaFactory. The tables
    /// and the SQL of the version come from its data-access class (GetDataAccessInstance).
    /// Creating a version creates its parents and dependencies first, then runs its own script,
    /// records its version, and runs Migrate and AfterSchemaCreated when the script ran.
    /// </summary>
    public abstract class Schema
    {
        private readonly List<string> m_parentNames = new List<string>();
        private readonly List<string> m_dependencyNames = new List<string>();
        private DbStorage m_dataAccessStorage;
        private DASchema m_dataAccess;
        private Logger m_logger;

        protected Schema(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The schema name shared by every version, for example "business".
        /// </summary>
        public string Name { get; private set; }

        public IEnumerable<Schema> Parents
        {
            get { return m_parentNames.Select(x => SchemaFactory.Instance.GetShared(x)).Where(x => x != null); }
        }

        public IEnumerable<Schema> Dependencies
        {
            get { return m_dependencyNames.Select(x => SchemaFactory.Instance.GetShared(x)).Where(x => x != null); }
        }

        internal abstract DASchema GetDataAccessInstance(DbStorage storage);

        /// <summary>
        /// A data-access instance with no storage: it carries the name and the version only.
        /// </summary>
        internal DASchema GetDataAccessInstance()
        {
            return GetDataAccessInstance(null);
        }

        public Version GetVersion()
        {
            return GetDataAccessInstance().Version;
        }

        /// <summary>
        /// The data-access instance for a storage, kept while the same storage asks again.
        /// </summary>
        internal DASchema DataAccessInstance(DbStorage storage)
        {
            if (m_dataAccess == null || !ReferenceEquals(m_dataAccessStorage, storage))
            {
                m_dataAccess = GetDataAccessInstance(storage);
                m_dataAccessStorage = storage;
            }
            return m_dataAccess;
        }

        /// <summary>
        /// Registers the tables of this version, of its parents and of its dependencies in the
        /// mapper; for a schema name the highest version's tables win. With readVersions and an
        /// open connection, the installed version is read once into the storage's cache.
        /// </summary>
        public void GetAttributesMapping(DbStorage storage, DbStorageMapper mapper, bool readVersions = true)
        {
            DASchema dataAccess = DataAccessInstance(storage);
            mapper.Register(dataAccess);

            foreach (Schema schema in Parents.Concat(Dependencies))
            {
                schema.GetAttributesMapping(storage, mapper, readVersions);
            }

            if (readVersions && storage.IsOpen())
            {
                InstalledVersion(dataAccess, storage);
            }
        }

        /// <summary>
        /// True when this version or one of its dependencies is newer than what the database
        /// holds (the parents are older versions of the same name).
        /// </summary>
        public bool IsUpdateNeeded(DbStorage storage)
        {
            DASchema dataAccess = DataAccessInstance(storage);
            if (InstalledVersion(dataAccess, storage) < dataAccess.Version)
                return true;

            return Dependencies.Any(x => x.IsUpdateNeeded(storage));
        }

        /// <summary>
        /// Creates the parents and the dependencies, then this version, then runs Migrate and
        /// AfterSchemaCreated. Success when the version is in place afterwards, whether it was
        /// created now or before; the status of the failing step otherwise.
        /// </summary>
        public Status Create(DbStorage storage, IJCProgress progress = null)
        {
            using (MethodLogger ml = LoggerHelper.CreateMethodLogger(Log, "Create"))
            {
                DASchema dataAccess = DataAccessInstance(storage);
                Version cached = storage.GetCachedSchemaVersion(dataAccess.Name);
                if (cached != null && cached >= dataAccess.Version)
                    return Status.Success;

                foreach (Schema schema in Parents.Concat(Dependencies))
                {
                    Status status = schema.Create(storage, progress);
                    if (status != Status.Success)
                    {
                        ml.Error("creating {0} for {1} failed: {2}", schema.GetType().Name, GetType().Name, status);
                        return status;
                    }
                }

                if (InstalledVersion(dataAccess, storage) >= dataAccess.Version)
                    return Status.Success;

                if (progress != null)
                    progress.Description = dataAccess.Name + " " + dataAccess.Version;

                // The data-access status stays AlreadyExists after a creation when the storage
                // grants no privileges, so only a failed registration counts here.
                if (dataAccess.Create() == Status.UnknownError)
                {
                    ml.Error("the version {1} of {0} could not be registered", dataAccess.Name, dataAccess.Version);
                    return Status.UnknownError;
                }

                Status result = Migrate(storage, progress);
                if (result == Status.Success)
                    result = AfterSchemaCreated(storage, progress);

                return result;
            }
        }

        /// <summary>
        /// The version the database holds; 0.0 while base.schema_version does not exist. The table
        /// is checked first so that no failing query aborts a running transaction.
        /// </summary>
        private static Version InstalledVersion(DASchema dataAccess, DbStorage storage)
        {
            Version cached = storage.GetCachedSchemaVersion(dataAccess.Name);
            if (cached != null)
                return cached;

            if (!dataAccess.IsSchemaVersionTableExists())
                return new Version(0, 0);

            return dataAccess.GetCurrentVersion(dataAccess.Name);
        }

        protected void AddParent(string schemaName)
        {
            m_parentNames.Add(schemaName);
        }

        protected void AddDependency(string schemaName)
        {
            m_dependencyNames.Add(schemaName);
        }

        /// <summary>
        /// Moves the data of the previous version into this one; runs once, right after the
        /// version's script.
        /// </summary>
        protected virtual Status Migrate(DbStorage storage, IJCProgress progress)
        {
            return Status.Success;
        }

        /// <summary>
        /// Runs after Migrate succeeded.
        /// </summary>
        internal virtual Status AfterSchemaCreated(DbStorage storage, IJCProgress progress)
        {
            return Status.Success;
        }

        private Logger Log
        {
            get
            {
                if (m_logger == null)
                    m_logger = Logger.GetLogger("OBVATO.Core.DataObjects.Schema");
                return m_logger;
            }
        }
    }
}
