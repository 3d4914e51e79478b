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
	internal class DAIndexedDataSchema_1_67 : DAIndexedDataSchema_1_66
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
		public DAIndexedDataSchema_1_67(DbStorage storage) : this(new Version(1, 67), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DAIndexedDataSchema_1_67(Version version, DbStorage storage) : base(version, storage)
    {
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Appends only this version's table scripts, which must create the column mapped below.
      return Storage.CreateQueryBuilder() +
        IndexedDataSchemaRes_1_67.tables;
    }

    /// <summary>
    /// Builds a Activity mapping.
    /// </summary>
    /// <param name="mapper">Attribute to table column mapper.</param>
    protected override void BuildActivityMapping(StorageAttributesMapper mapper)
    {
      // The base call keeps every earlier Activity mapping, including address_id from an earlier
      // version.
      base.BuildActivityMapping(mapper);
      // Maps expense_id on the indexed Activity table.
      mapper.AddMapping(IndexedActivityAttributes.ExpenseId, "expense_id");
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_67")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
