/*
 * Declares integrity schema version 1.2 on top of 1.1. Its creation script is just the 1.2
 * integrity resource.
 */
using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Integrity;

namespace OBVATO.Core.DataAccess
{
  public class DAIntegritySchema_1_2 : DAIntegritySchema_1_1
  {
    private Logger m_logger;

    public DAIntegritySchema_1_2(DbStorage storage)
      : this(new Version(1, 2), storage)
    {
    }

    /// <summary>
    /// Internal constructor that lets callers inside the assembly choose the version.
    /// </summary>
    internal DAIntegritySchema_1_2(Version v, DbStorage storage)
      : base(v, storage)
    {
    }

    #region DASchema overrides

    protected override QueryBuilder BuildCreateQuery()
    {
      // Starts from an empty builder, so nothing from the 1.1 override is included.
      QueryBuilder sql = Storage.CreateQueryBuilder();

      sql += IntegritySchemaRes_1_2.integrity_1_2;

      return sql;
    }

    #endregion

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger(@"OBVATO.Core.DataAccess.DAIntegritySchema_1_2");
        }

        return m_logger;
      }
    }
  }
}
