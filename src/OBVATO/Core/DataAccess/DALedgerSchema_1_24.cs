using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Ledger version that adds payor split tables for sub-ledger transactions and applied details.
	/// </summary>
	internal class DALedgerSchema_1_24 : DALedgerSchema_1_23
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema_1_24(DbStorage storage) : this(new Version(1, 24), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema_1_24(Version version, DbStorage storage) : base(version, storage)
    {
      // Both payor tables are registered in the constructor so later versions inherit them; their
      // mapping builders are virtual for extension.
      RegisterTable(LedgerEntity.SubLedgerTransactionPayor, "ledger.subledger_transaction_payor", BuildSubLedgerTransactionPayorMapping);
      RegisterTable(LedgerEntity.AppliedDetailPayor, "ledger.applied_detail_payor", BuildAppliedDetailPayorMapping);
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // This version's script must create both payor tables and the by_payor column.
      return Storage.CreateQueryBuilder() +
        LedgerSchemaRes_1_24.tables;
    }

    /// <summary>
    /// Builds the object to table attribute mapping for the SubLedgerTransactionPayor table.
    /// </summary>
    /// <param name="mapper">A mapper to configure.</param>
    protected virtual void BuildSubLedgerTransactionPayorMapping(StorageAttributesMapper mapper)
    {
      // Each payor row holds one actor's amount for a single transaction.
      mapper.AddMapping(StandardAttributes.Id, "id");
			AddTrackingMappings(mapper);
			mapper.AddMapping(SubLedgerTransactionPayorAttributes.TransactionId, "transaction_id");
      mapper.AddMapping(SubLedgerTransactionPayorAttributes.ActorId, "actor_id");
      mapper.AddMapping(SubLedgerTransactionPayorAttributes.Amount, "amount");
    }

    /// <summary>
    /// Builds the object to table attribute mapping for the AppliedDetailPayor table.
    /// </summary>
    /// <param name="mapper">A mapper to configure.</param>
    protected virtual void BuildAppliedDetailPayorMapping(StorageAttributesMapper mapper)
    {
      // Same layout as the transaction payor table, plus the applied detail link.
      mapper.AddMapping(StandardAttributes.Id, "id");
			AddTrackingMappings(mapper);
			// The attribute is AppliedDetailId but the column is applied_id; keep the two
			// distinct.
			mapper.AddMapping(AppliedDetailPayorAttributes.AppliedDetailId, "applied_id");
      mapper.AddMapping(AppliedDetailPayorAttributes.ActorId, "actor_id");
      mapper.AddMapping(AppliedDetailPayorAttributes.Amount, "amount");
      // Also stores transaction_id, so a payor row can be found by transaction without joining
      // through the applied detail.
      mapper.AddMapping(AppliedDetailPayorAttributes.TransactionId, "transaction_id");
    }

    /// <summary>
    /// Builds a ClientTransaction mapping.
    /// </summary>
    /// <param name="mapper">A storage attributes mapper instance.</param>
    protected override void BuildClientTransactionMapping(StorageAttributesMapper mapper)
    {
      // Inherited ClientTransaction mappings must stay ahead of the new column.
      base.BuildClientTransactionMapping(mapper);

      // Maps by_payor, which is added alongside the payor tables in this version.
      mapper.AddMapping(ClientTransactionAttributes.ByPayor, "by_payor");
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_24")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
