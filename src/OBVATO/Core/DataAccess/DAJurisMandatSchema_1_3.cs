using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// An instance of data access to the JurisMandat schema.
	/// </summary>
	public class DAJurisMandatSchema_1_3 : DAJurisMandatSchema_1_2
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
    public DAJurisMandatSchema_1_3(DbStorage storage) : this(storage, new Version(1, 3))
	  {
	  }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
    /// <param name="version">A version number.</param>
    public DAJurisMandatSchema_1_3(DbStorage storage, Version version) : base(storage, version)
	  {
	  }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Empty builder: this version adds no scripts and keeps the inherited mappings.
      return Storage.CreateQueryBuilder();
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAJurisMandatSchema_1_3")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
