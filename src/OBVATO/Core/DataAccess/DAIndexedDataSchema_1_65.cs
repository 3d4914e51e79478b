using OBVATO.Core.DataAccess.Schema.IndexedData;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// An instance of data access to the IndexedData schema.
	/// </summary>
	internal class DAIndexedDataSchema_1_65 : DAIndexedDataSchema_1_64
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
		public DAIndexedDataSchema_1_65(DbStorage storage) : this(new Version(1, 65), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DAIndexedDataSchema_1_65(Version version, DbStorage storage) : base(version, storage)
    {
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // This version changes tables only; no mapping override, so the mappings are inherited
      // unchanged.
      return Storage.CreateQueryBuilder() +
        IndexedDataSchemaRes_1_65.tables;
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_65")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
