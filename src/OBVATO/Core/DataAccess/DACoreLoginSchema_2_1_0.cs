/*
 * Starts a separate core login schema that derives directly from DASchema rather than from the 1.x
 * chain, with CoreLoginEntities2 as its entity type. It registers business.user_login, the same
 * table name the 1.x chain uses, but maps only the is_support column, and it creates from the
 * 2.1.0 tables script.
 */
using System;

using OBVATO.Utilities.Logging;
using OBVATO.Core;
using OBVATO.Core.DataAccess.Schema.CoreLogin;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;

namespace OBVATO.Core.DataAccess
{
  /// <summary>
  /// Version 2.1.0
  /// </summary>
  public class DACoreLoginSchema_2_1_0 : DASchema
  {

    #region Public methods

    /// <summary>
    /// The one-argument constructor hands version 1.0 to the base.
    /// </summary>
    public DACoreLoginSchema_2_1_0(DbStorage storage) : this(storage, new Version(1, 0)) { }
    public DACoreLoginSchema_2_1_0(DbStorage storage, Version version)
    : base(typeof(CoreLoginEntities2), c_name, version, storage)
    {
      RegisterTable(CoreLoginEntities2.UserLogin, "business.user_login", BuildUserLoginDataMapping);
    }

    #endregion

    #region Sql generation

    protected override DataObjects.QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += CoreLoginSchemaRes_2_1_0.tables;
      return sql;
    }

    /// <summary>
    /// Only is_support is mapped, with no id or tracking columns; an override can call this and
    /// append more.
    /// </summary>
    protected virtual void BuildUserLoginDataMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(UserLoginAttributes.IsSupport, "is_support");
    }

    #endregion

    #region Log

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_2_1_0");
        }
        return m_logger;
      }
    }

    private Logger m_logger;

    #endregion

    #region schema

    /// <summary>
    /// The name is the 1.0 core login name followed by a backslash and 2; the escaped literal adds
    /// one backslash character.
    /// </summary>
    public static string c_name = DACoreLoginSchema_1_0.c_name + "\\2";
    #endregion
  }

}
