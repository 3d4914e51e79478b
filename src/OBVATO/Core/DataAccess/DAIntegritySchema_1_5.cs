using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Integrity;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// An instance of data access to the Integrity schema.
	/// </summary>
	public class DAIntegritySchema_1_5 : DAIntegritySchema_1_4
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
		public DAIntegritySchema_1_5(DbStorage storage) : this(new Version(1, 5), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="v">A version number.</param>
    /// <param name="storage">A storage object.</param>
    internal DAIntegritySchema_1_5(Version v, DbStorage storage) : base(v, storage)
    {
		}

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Runs only this version's Integrity table scripts.
      return Storage.CreateQueryBuilder() +
        IntegritySchemaRes_1_5.tables;
		}

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAIntegritySchema_1_5")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
