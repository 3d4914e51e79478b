using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// Corporate schema version whose constructors take storage before version, unlike most other
	/// schema classes.
	/// </summary>
	internal class DACorporateSchema_1_20 : DACorporateSchema_1_19
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
    public DACorporateSchema_1_20(DbStorage storage) : this(storage, new Version(1, 20))
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
    /// <param name="version">A version number.</param>
    public DACorporateSchema_1_20(DbStorage storage, Version version) : base(storage, version)
    {
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Empty builder: this version adds no database objects.
      return Storage.CreateQueryBuilder();
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACorporateSchema_1_20")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
