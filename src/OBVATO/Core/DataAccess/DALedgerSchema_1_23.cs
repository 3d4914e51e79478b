using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Ledger version that adds a link between invoices and trust withdrawals.
	/// </summary>
	internal class DALedgerSchema_1_23 : DALedgerSchema_1_22
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema_1_23(DbStorage storage) : this(new Version(1, 23), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema_1_23(Version version, DbStorage storage) : base(version, storage)
    {
	    // Registered in the constructor so every later version inherits the table.
	    RegisterTable(LedgerEntity.InvoiceTrustWithdrawal, "ledger.invoice_trust_withdrawal", BuildInvoiceTrustWithdrawalMapping);
		}

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // This version's script must create ledger.invoice_trust_withdrawal.
      return Storage.CreateQueryBuilder() +
        LedgerSchemaRes_1_23.tables;
    }

    /// <summary>
    /// Builds the object to table attribute mapping for the InvoiceTrustWithdrawal table.
    /// </summary>
    /// <param name="mapper">A mapper to configure.</param>
    protected virtual void BuildInvoiceTrustWithdrawalMapping(StorageAttributesMapper mapper)
    {
	    // Id is mapped first, then the tracking columns, as in the other tables.
	    mapper.AddMapping(StandardAttributes.Id,                           "id");

			AddTrackingMappings(mapper);
			mapper.AddMapping(InvoiceTrustWithdrawalAttributes.InvoiceId,  	"invoice_id");
			mapper.AddMapping(InvoiceTrustWithdrawalAttributes.WithdrawalId,  "withdrawal_id");
			mapper.AddMapping(InvoiceTrustWithdrawalAttributes.Amount,         "amount");
			// is_active lets a link be turned off while keeping the row.
			mapper.AddMapping(InvoiceTrustWithdrawalAttributes.IsActive,       "is_active");
    }

		/// <summary>
		/// Logger which is used for schema details.
		/// </summary>
		private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_23")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
