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
	internal class DAIndexedDataSchema_1_53 : DAIndexedDataSchema_1_52
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
		public DAIndexedDataSchema_1_53(DbStorage storage) : this(new Version(1, 53), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DAIndexedDataSchema_1_53(Version version, DbStorage storage) : base(version, storage)
    {
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Appends only this version's scripts, which must add address_id to the indexed Activity
      // table.
      return Storage.CreateQueryBuilder() +
        IndexedDataSchemaRes_1_53.tables;
    }

    /// <summary>
    /// Builds a Activity mapping.
    /// </summary>
    /// <param name="mapper">Attribute to table column mapper.</param>
    protected override void BuildActivityMapping(StorageAttributesMapper mapper)
    {
      // Earlier Activity mappings are kept before the new column is added.
      base.BuildActivityMapping(mapper);
      // Uses IndexedActivityAttributes, not the Event schema's ActivityAttributes.
      mapper.AddMapping(IndexedActivityAttributes.AddressId, "address_id");
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_52")); } }
    /// <summary>
    /// Backing field for the logger; the category string passed to GetLogger names 1_52.
    /// </summary>
    private Logger m_logger;
  }
}
