/*
 * Version 1.48 of the core login schema adds the business.access_type table and an access type
 * code column on user logins. Each mapping override calls the 1.47 mapping first and then appends
 * its own columns, so every earlier column in the chain stays mapped. BuildCreateQuery adds only
 * the 1.48 tables script.
 */
using System;

using OBVATO.Core.DataAccess;
using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities.Logging;

using OBVATO.Core.Storage;
using OBVATO.Core.Filter;


namespace OBVATO.Core.DataAccess
{
  /// <summary>
  /// Version 1.48
  /// 
  /// Add AccessType table
  /// Add AccessTypeCode to user_login
  /// </summary>
  public class DACoreLoginSchema_1_48 : DACoreLoginSchema_1_47
  {
    #region Public methods

    public DACoreLoginSchema_1_48(DbStorage storage) : this(storage, new Version(1, 48)) { }
    public DACoreLoginSchema_1_48(DbStorage storage, Version version)
    : base(storage, version)
    {
      // The table is registered in the constructor, so every later version that chains through
      // this one also maps access types; the mapping callback is virtual, and 1.49 extends it.
      RegisterTable(CoreLoginEntity.AccessType, "business.access_type", BuildAccessTypeMapping);
    }
    #endregion

    #region Sql generation

    protected override DataObjects.QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += CoreLoginSchemaRes_1_48.tables;
      return sql;
    }

    /// <summary>
    /// Base first, so all user_login columns up to 1.47 remain mapped before access_type_code is
    /// added.
    /// </summary>
    protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
    {
      base.BuildUserLoginDataMapping(mapper);
      mapper.AddMapping(UserLoginAttributes.AccessTypeCode, "access_type_code");
    }

    /// <summary>
    /// Maps id, then the shared tracking columns, then the access type's own columns; later
    /// versions append to this list by overriding and calling base.
    /// </summary>
    protected virtual void BuildAccessTypeMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddTrackingMappings(mapper);
      mapper.AddMapping(AccessTypeAttributes.Code, "code");
      mapper.AddMapping(AccessTypeAttributes.Definition, "definition");
      mapper.AddMapping(AccessTypeAttributes.Description, "description");
      mapper.AddMapping(AccessTypeAttributes.IsEnabled, "is_enabled");
      mapper.AddMapping(AccessTypeAttributes.LimitAccessCreation, "limit_access_creation");
    }

    #endregion

    #region Log

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_48");
        }
        return m_logger;
      }
    }

    private Logger m_logger;

    #endregion
  }
}
