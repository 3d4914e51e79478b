using OBVATO.Core.DataAccess.Schema.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// An instance of data access to the second Ledger schema.
	/// </summary>
	internal class DALedgerSchema2_1_0 : DASchema
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema2_1_0(DbStorage storage) : this(new Version(1, 0), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DALedgerSchema2_1_0(Version version, DbStorage storage) : base(typeof(LedgerEntity2), c_name, version, storage)
		{
	    // A separate schema keyed by LedgerEntity2, registered under the name ledger\2; its table
	    // still sits in the ledger namespace.
	    RegisterTable(LedgerEntity2.GLPosting, "ledger.gl_posting", BuildGLPostingMapping);
		}

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
			// The first version of this schema; its script creates the GL posting table.
			return Storage.CreateQueryBuilder() +
				LedgerSchemaRes2_1_0.tables;
		}

    /// <summary>
    /// Builds a GLPosting mapping.
    /// </summary>
    /// <param name="mapper">A storage attributes mapper instance.</param>
    protected virtual void BuildGLPostingMapping(StorageAttributesMapper mapper)
    {
      // Only the edited account description is mapped; no Id or tracking columns are added here.
      mapper.AddMapping(        GLPostingAttributes.EditedAccountDescription,    "account_desc_edited");
		}

		/// <summary>
		/// Name of the schema
		/// </summary>
		public static string c_name = "ledger\\2";

		/// <summary>
		/// Logger which is used for schema details.
		/// </summary>
		private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DALedgerSchema_1_24_1")); } }
    /// <summary>
    /// Backing field for the logger; its category string names DALedgerSchema_1_24_1.
    /// </summary>
    private Logger m_logger;
  }
}
