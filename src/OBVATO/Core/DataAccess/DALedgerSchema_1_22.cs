using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Ledger version that adds a pricing mode column to sub-ledger transactions.
	/// </summary>
	internal class DALedgerSchema_1_22 : DALedgerSchema_1_21
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema_1_22(DbStorage storage) : this(new Version(1, 22), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema_1_22(Version version, DbStorage storage) : base(version, storage)
    {
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Appends only this version's Ledger scripts.
      return Storage.CreateQueryBuilder() +
        LedgerSchemaRes_1_22.tables;
    }

    /// <summary>
    /// Builds a SubLedgerTransaction mapping.
    /// </summary>
    /// <param name="mapper">A storage attributes mapper instance.</param>
    protected override void BuildSubLedgerTransactionMapping(StorageAttributesMapper mapper)
    {
      // Inherited SubLedgerTransaction mappings are added first and must not be dropped.
      base.BuildSubLedgerTransactionMapping(mapper);
      // Maps pricing_mode_system_id, which must exist from this version's script.
      mapper.AddMapping(SubLedgerTransactionAttributes.PricingModeSystemId, "pricing_mode_system_id");
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_22")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
