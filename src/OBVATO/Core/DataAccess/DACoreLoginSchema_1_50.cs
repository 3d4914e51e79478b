using OBVATO.Core.DataAccess.Schema;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;
using System;

namespace OBVATO.Core.DataAccess
{
  /// <summary>
  /// Version 1.50
  /// 
  /// Sql for business.access_type_items
  /// </summary>
  public class DACoreLoginSchema_1_50 : DACoreLoginSchema_1_49
  {
    #region Public methods

    /// <summary>
    /// Fixes the version at 1.50. Later versions chain through the second constructor.
    /// </summary>
    public DACoreLoginSchema_1_50(DbStorage storage) : this(storage, new Version(1, 50)) { }
    public DACoreLoginSchema_1_50(DbStorage storage, Version version)
    : base(storage, version)
    {
    }
    #endregion

    #region Sql generation

    /// <summary>
    /// Unlike the other versions, this returns the stored-procedure script rather than a tables
    /// script.
    /// </summary>
    protected override DataObjects.QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += CoreLoginSchemaRes_1_50.storedprocs;
      return sql;
    }

    /// <summary>
    /// The data permissions also keep whether their login is told of the changes of a virtual
    /// data room (the version the firm and login databases use).
    /// </summary>
    protected override void BuildDataPermissionDataMapping(StorageAttributesMapper mapper)
    {
      base.BuildDataPermissionDataMapping(mapper);
      mapper.AddMapping(DataPermissionAttributes.NotifyUserOnVDRChanges, "notify_user_on_vdr_changes");
    }

    #endregion

    #region Log

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_50");
        }
        return m_logger;
      }
    }

    private Logger m_logger;

    #endregion
  }
}
