/*
 * Version 1.53 maps the user login's Identifiant attribute to a column named identifier, after the
 * 1.52 columns, and creates from the 1.53 tables script.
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
  /// Version 1.53
  ///  Add Identifiant to user_login
  /// </summary>
  public class DACoreLoginSchema_1_53 : DACoreLoginSchema_1_52
  {
    #region Public methods

    public DACoreLoginSchema_1_53(DbStorage storage) : this(storage, new Version(1, 53)) { }
    public DACoreLoginSchema_1_53(DbStorage storage, Version version)
    : base(storage, version)
    {
    }
    #endregion

    #region Sql generation

    protected override DataObjects.QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += CoreLoginSchemaRes_1_53.tables;
      return sql;
    }

    /// <summary>
    /// The attribute and column names differ here, so criteria on Identifiant resolve to the
    /// identifier column; the base call keeps the earlier user_login columns.
    /// </summary>
    protected override void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
    {
      base.BuildUserLoginDataMapping(mapper);
      mapper.AddMapping(UserLoginAttributes.Identifiant, "identifier");
    }
    #endregion

    #region Log

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_53");
        }
        return m_logger;
      }
    }

    private Logger m_logger;

    #endregion
  }
}
