/*
 * Declares business schema version 1.2 on top of 1.1 and replaces only the creation script with
 * the 1.2 table resource. Unlike the base schema classes, its constructors take the version before
 * the storage.
 */
using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Business;

namespace OBVATO.Core.DataAccess
{
  internal class DABusinessSchema_1_2 : DABusinessSchema_1_1
  {
    private Logger m_logger;

    public DABusinessSchema_1_2(DbStorage storage)
      : this(new Version(1, 2), storage)
    {
    }

    public DABusinessSchema_1_2(Version version, DbStorage storage)
      : base(version, storage)
    {
    }

    #region DASchema overrides

    protected override QueryBuilder BuildCreateQuery()
    {
      // Only the 1.2 table text is returned, and the 1.1 script is not chained in.
      return Storage.CreateQueryBuilder() + BusinessSchemaRes_1_2.tables;
    }

    #endregion

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger(@"OBVATO.Core.DataAccess.DABusinessSchema_1_2");
        }

        return m_logger;
      }
    }
  }
}
