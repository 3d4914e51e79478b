/*
 * Version 1.51 appends a restriction_activity column to the user login mapping after the columns
 * of 1.50, and takes its create query from the 1.51 tables script. As in the other steps of the
 * chain, the base mapping runs first so every earlier column stays mapped.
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
  /// Version 1.51
  /// 
  /// Add RestrictionActivity to user_login
  /// </summary>
  public class DACoreLoginSchema_1_51 : DACoreLoginSchema_1_50
  {
    #region Public methods

    public DACoreLoginSchema_1_51(DbStorage storage) : this(storage, new Version(1, 51)) { }
    public DACoreLoginSchema_1_51(DbStorage storage, Version version)
    : base(storage, version)
    {
    }
    #endregion

    #region Sql generation

    protected override DataObjects.QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += CoreLoginSchemaRes_1_51.tables;
      return sql;
    }

    /// <summary>
    /// Without the base call, user_login would lose the columns mapped by 1.48 and the versions
    /// before it.
    /// </summary>
    protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
    {
      base.BuildUserLoginDataMapping(mapper);
      mapper.AddMapping(UserLoginAttributes.RestrictionActivity, "restriction_activity");
    }
    #endregion

    #region Log

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_51");
        }
        return m_logger;
      }
    }

    private Logger m_logger;

    #endregion
  }
}
