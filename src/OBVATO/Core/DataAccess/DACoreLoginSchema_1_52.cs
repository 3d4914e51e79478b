/*
 * Version 1.52 appends the user login's RestrictionBureauIds attribute, stored in the
 * restriction_bureauids column, after the 1.51 columns, and takes its create query from the 1.52
 * tables script.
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
  /// Version 1.52
  /// 
  /// Add RestrictionBureauIds to user_login
  /// </summary>
  public class DACoreLoginSchema_1_52 : DACoreLoginSchema_1_51
  {
    #region Public methods

    public DACoreLoginSchema_1_52(DbStorage storage) : this(storage, new Version(1, 52)) { }
    public DACoreLoginSchema_1_52(DbStorage storage, Version version)
    : base(storage, version)
    {
    }
    #endregion

    #region Sql generation

    protected override DataObjects.QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += CoreLoginSchemaRes_1_52.tables;
      return sql;
    }

    /// <summary>
    /// Base first, so restriction_activity and the earlier columns remain mapped; the column name
    /// is spelled restriction_bureauids and must match the tables script.
    /// </summary>
    protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
    {
      base.BuildUserLoginDataMapping(mapper);
      mapper.AddMapping(UserLoginAttributes.RestrictionBureauIds, "restriction_bureauids");
    }
    #endregion

    #region Log

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_52");
        }
        return m_logger;
      }
    }

    private Logger m_logger;

    #endregion


  }
}
