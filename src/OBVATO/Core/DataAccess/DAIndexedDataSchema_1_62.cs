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
	internal class DAIndexedDataSchema_1_62 : DAIndexedDataSchema_1_61
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
		public DAIndexedDataSchema_1_62(DbStorage storage) : this(new Version(1, 62), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DAIndexedDataSchema_1_62(Version version, DbStorage storage) : base(version, storage)
    {
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Appends only the scripts introduced in this version, so an upgrade runs just the delta
      // over an existing schema.
      return Storage.CreateQueryBuilder() +
        IndexedDataSchemaRes_1_62.tables;
    }

    /// <summary>
    /// Builds a ShareTransaction mapping.
    /// </summary>
    /// <param name="mapper">A storage attributes mapper instance.</param>
    protected override void BuildShareTransactionMapping(StorageAttributesMapper mapper)
    {
      // Keep the inherited mappings first so ShareTransaction still reads every column added by
      // earlier versions.
      base.BuildShareTransactionMapping(mapper);
      // Maps the total_amount_due column, which must exist from this version's table script before
      // reads or writes use it.
      mapper.AddMapping(IndexedShareTransactionAttributes.TotalAmountDue, "total_amount_due");
    }
    
    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_62")); } }
    /// <summary>
    /// Backing field for the logger, filled on the first read of Log.
    /// </summary>
    private Logger m_logger;
  }
}
