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
	internal class DAIndexedDataSchema_1_64 : DAIndexedDataSchema_1_63
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
		public DAIndexedDataSchema_1_64(DbStorage storage) : this(new Version(1, 64), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DAIndexedDataSchema_1_64(Version version, DbStorage storage) : base(version, storage)
    {
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Adds only this version's table scripts to a fresh builder; earlier objects are assumed
      // present.
      return Storage.CreateQueryBuilder() +
        IndexedDataSchemaRes_1_64.tables;
    }

    /// <summary>
    /// Builds a ShareTransaction mapping.
    /// </summary>
    /// <param name="mapper">A storage attributes mapper instance.</param>
    protected override void BuildShareTransactionMapping(StorageAttributesMapper mapper)
    {
      // Inherited mappings, including the linked transaction identifier from the previous version,
      // are added before the new column.
      base.BuildShareTransactionMapping(mapper);
      // Maps the linked_trans_operation column that accompanies linked_trans_id.
      mapper.AddMapping(IndexedShareTransactionAttributes.LinkedTransactionOperation, "linked_trans_operation");
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_64")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
