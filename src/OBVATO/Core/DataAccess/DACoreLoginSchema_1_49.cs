/*
 * Version 1.49 adds a licensing_id column to the access type table on top of the 1.48 mapping, and
 * its create query uses the 1.49 tables script.
 */
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
  /// <summary>
  /// Version 1.49
  /// 
  /// Add LicensingId to access_type
  /// </summary>
  public class DACoreLoginSchema_1_49 : DACoreLoginSchema_1_48
  {
    #region Public methods

    public DACoreLoginSchema_1_49(DbStorage storage) : this(storage, new Version(1, 49)) { }
    /// <summary>
    /// The constructor that takes a version lets a later schema pass its own number down the chain
    /// instead of 1.49.
    /// </summary>
    public DACoreLoginSchema_1_49(DbStorage storage, Version version)
    : base(storage, version)
    {
    }
    #endregion

    #region Sql generation

    protected override DataObjects.QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += CoreLoginSchemaRes_1_49.tables;
      return sql;
    }

    /// <summary>
    /// Base first, so id, tracking and the 1.48 access type columns are mapped before licensing_id.
    /// </summary>
    protected override void BuildAccessTypeMapping(StorageAttributesMapper mapper)
    {
      base.BuildAccessTypeMapping(mapper);
      mapper.AddMapping(AccessTypeAttributes.LicensingId, "licensing_id");
    }
    #endregion

    #region Log

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_49");
        }
        return m_logger;
      }
    }

    private Logger m_logger;

    #endregion
  }
}
