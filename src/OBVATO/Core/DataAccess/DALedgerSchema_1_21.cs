using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Ledger version that introduces the invoice draft table.
	/// </summary>
	internal class DALedgerSchema_1_21 : DALedgerSchema_1_20
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema_1_21(DbStorage storage) : this(new Version(1, 21), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema_1_21(Version version, DbStorage storage) : base(version, storage)
    {
	    // Registers ledger.invoice_draft so every subclass constructor inherits it; later versions
	    // override BuildInvoiceDraftMapping instead of registering again.
	    RegisterTable(LedgerEntity.InvoiceDraft, "ledger.invoice_draft", BuildInvoiceDraftMapping);
		}

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // The data script is placed before the tables script, so this order fixes the order in which
      // they run.
      return Storage.CreateQueryBuilder() +
        LedgerSchemaRes_1_21.data + LedgerSchemaRes_1_21.tables;
    }

    /// <summary>
    /// Builds the object to table attribute mapping for the InvoiceDraft table.
    /// </summary>
    /// <param name="mapper">A mapper to configure.</param>
    protected virtual void BuildInvoiceDraftMapping(StorageAttributesMapper mapper)
    {
	    // Id is mapped first, ahead of the tracking columns, as in the other tables.
	    mapper.AddMapping(StandardAttributes.Id,                           "id");

			// Adds the shared tracking columns; subclasses that extend this mapping rely on them
			// being present.
			AddTrackingMappings(mapper);
			mapper.AddMapping(InvoiceDraftAttributes.MatterId,                 	"matter_id");
			mapper.AddMapping(InvoiceDraftAttributes.InvoiceDate,               "invoice_date");
			mapper.AddMapping(InvoiceDraftAttributes.SubTotal,                  "subtotal");
			mapper.AddMapping(InvoiceDraftAttributes.Total,                     "total");
			// invoicedata is written as one word and must match the table script.
			mapper.AddMapping(InvoiceDraftAttributes.InvoiceData,               "invoicedata");
    }

		/// <summary>
		/// Logger which is used for schema details.
		/// </summary>
		private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_21")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
