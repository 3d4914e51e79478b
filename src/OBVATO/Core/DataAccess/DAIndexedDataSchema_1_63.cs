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
	internal class DAIndexedDataSchema_1_63 : DAIndexedDataSchema_1_62
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
		public DAIndexedDataSchema_1_63(DbStorage storage) : this(new Version(1, 63), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DAIndexedDataSchema_1_63(Version version, DbStorage storage) : base(version, storage)
    {
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Holds only this version's create scripts; objects from earlier versions are not recreated
      // here.
      return Storage.CreateQueryBuilder() +
        IndexedDataSchemaRes_1_63.tables;
    }

    /// <summary>
    /// Builds a ShareTransaction mapping.
    /// </summary>
    /// <param name="mapper">A storage attributes mapper instance.</param>
    protected override void BuildShareTransactionMapping(StorageAttributesMapper mapper)
    {
      // Earlier mappings are added first so this override extends rather than replaces the
      // ShareTransaction column set.
      base.BuildShareTransactionMapping(mapper);
      // Debit and credit share category identifiers are kept in separate columns and must stay
      // paired.
      mapper.AddMapping(IndexedShareTransactionAttributes.ShareCategoryDebitIds, "sharecategory_debit_ids");
      mapper.AddMapping(IndexedShareTransactionAttributes.ShareCategoryCreditIds, "sharecategory_credit_ids");
      // The column name is abbreviated as linked_trans_id and must match the table script exactly.
      mapper.AddMapping(IndexedShareTransactionAttributes.LinkedTransactionId, "linked_trans_id");
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIndexedDataSchema_1_63")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
