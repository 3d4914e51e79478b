using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Ledger version that adds a status column to invoice drafts.
	/// </summary>
	internal class DALedgerSchema_1_26 : DALedgerSchema_1_25
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema_1_26(DbStorage storage) : this(new Version(1, 26), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema_1_26(Version version, DbStorage storage) : base(version, storage)
    {
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Runs only this version's Ledger scripts.
      return Storage.CreateQueryBuilder() +
        LedgerSchemaRes_1_26.tables;
    }

    /// <summary>
    /// Builds the object to table attribute mapping for the InvoiceDraft table.
    /// </summary>
    /// <param name="mapper">A mapper to configure.</param>
    protected override void BuildInvoiceDraftMapping(StorageAttributesMapper mapper)
    {
      // Keeps the columns mapped in 1_21 before adding status_id.
      base.BuildInvoiceDraftMapping(mapper);

      // status_id must exist from this version's script.
      mapper.AddMapping(InvoiceDraftAttributes.StatusId, "status_id");
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_26")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
