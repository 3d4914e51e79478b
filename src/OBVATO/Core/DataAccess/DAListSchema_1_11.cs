using OBVATO.Core.DataAccess.Schema.List;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// An instance of data access to the List schema.
	/// </summary>
	public class DAListSchema_1_11 : DAListSchema_1_10
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
    public DAListSchema_1_11(DbStorage storage) : this(new Version(1, 11), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DAListSchema_1_11(Version version, DbStorage storage) : base(version, storage)
    {
    }

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Runs only this version's List table scripts.
      return Storage.CreateQueryBuilder() +
        ListSchemaRes_1_11.tables;
    }

    /// <summary>
    /// Builds a Classification item mapping.
    /// </summary>
    /// <param name="mapper">A storage attributes mapper instance.</param>
    protected override void BuildClassificationItemMapping(StorageAttributesMapper mapper)
    {
      // Keep inherited ClassificationItem mappings before adding group_id.
      base.BuildClassificationItemMapping(mapper);
      // Maps group_id, which must exist from this version's script.
      mapper.AddMapping(ClassificationItemAttributes.GroupId, "group_id");
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAListSchema_1_11")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
