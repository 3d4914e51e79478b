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
	internal class DAIndexedDataSchema_1_61 : DAIndexedDataSchema_1_60
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
		public DAIndexedDataSchema_1_61(DbStorage storage) : this(new Version(1, 61), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DAIndexedDataSchema_1_61(Version version, DbStorage storage) : base(version, storage)
    {
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Only this version's table scripts are appended to an empty builder; earlier versions'
      // objects are expected to exist already, so this query is not a full schema on its own.
      return Storage.CreateQueryBuilder() +
        IndexedDataSchemaRes_1_61.tables;
    }

    /// <summary>
    /// Builds a ShareTransaction mapping.
    /// </summary>
    /// <param name="mapper">A storage attributes mapper instance.</param>
    protected override void BuildShareTransactionMapping(StorageAttributesMapper mapper)
    {
      // The base call must come first so every column mapped by earlier versions stays mapped;
      // adding only the new column would drop them.
      base.BuildShareTransactionMapping(mapper);
      // Adds the debited_quantity column; the name must match the column created by this version's
      // table script.
      mapper.AddMapping(IndexedShareTransactionAttributes.DebitedQuantity, "debited_quantity");
    }
    
    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_61")); } }
    /// <summary>
    /// Backing field for the lazily created logger; it stays null until Log is first read.
    /// </summary>
    private Logger m_logger;
  }
}
