/*
 * Declares integrity schema version 1.1 on top of 1.0. It registers no tables of its own and only
 * overrides the creation script.
 */
using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Integrity;

namespace OBVATO.Core.DataAccess
{
  public class DAIntegritySchema_1_1 : DAIntegritySchema_1_0
  {
    private Logger m_logger;

    public DAIntegritySchema_1_1(DbStorage storage)
      : this(new Version(1, 1), storage)
    {
    }

    /// <summary>
    /// Internal, so outside the assembly only the fixed-1.1 constructor can be used. Subclasses
    /// such as 1.2 pass their own version here.
    /// </summary>
    internal DAIntegritySchema_1_1(Version v, DbStorage storage)
      : base(v, storage)
    {
    }

    #region DASchema overrides

    protected override QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();

      sql += IntegritySchemaRes_1_1.integrity_1_1;

      return sql;
    }

    #endregion

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger(@"OBVATO.Core.DataAccess.DAIntegritySchema_1_1");
        }

        return m_logger;
      }
    }
  }
}
