using OBVATO.Core.DataAccess.Schema.Event;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
	/// <summary>
	/// An instance of data access to the Event schema.
	/// </summary>
	public class DAEventSchema_1_29 : DAEventSchema_1_28
  {
    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="storage">A storage object.</param>
		public DAEventSchema_1_29(DbStorage storage) : this(new Version(1, 29), storage)
    {
    }

    /// <summary>
    /// Class constructor.
    /// </summary>
    /// <param name="version">A version number.</param>
    /// <param name="storage">A storage object.</param>
    public DAEventSchema_1_29(Version version, DbStorage storage) : base(version, storage)
    {
		}

    /// <summary>
    /// Builds a query to create all tables and other necessary objects in the schema.
    /// </summary>
    /// <returns>Query text.</returns>
    protected override QueryBuilder BuildCreateQuery()
    {
      // Only this version's Event table scripts are run over an existing schema.
      return Storage.CreateQueryBuilder() +
        EventSchemaRes_1_29.tables;
    }

    /// <summary>
    /// Builds an Activity mapping.
    /// </summary>
    /// <param name="mapper">A storage attributes mapper instance.</param>
    protected override void BuildActivityMapping(StorageAttributesMapper mapper)
    {
      // Inherited Activity mappings are added first so they remain in place.
      base.BuildActivityMapping(mapper);
      // Maps address_id for Event activities, using the non-indexed ActivityAttributes set.
      mapper.AddMapping(ActivityAttributes.AddressId, "address_id");
    }

    /// <summary>
    /// Logger which is used for schema details.
    /// </summary>
    private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEventSchema_1_29")); } }
    /// <summary>
    /// Backing field for the logger, created on first use of Log.
    /// </summary>
    private Logger m_logger;
  }
}
