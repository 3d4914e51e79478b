/*
 * Declares schema version 1.2 on top of the 1.1 base schema. It adds no tables and only replaces
 * the creation script.
 */
using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Base;

namespace OBVATO.Core.DataAccess
{
  internal class DABaseSchema_1_2 : DABaseSchema_1_1
  {
    private Logger m_logger;

    public DABaseSchema_1_2(DbStorage storage)
      : base(storage, new Version(1, 2))
    {
    }

    public DABaseSchema_1_2(DbStorage storage, Version version)
      : base(storage, version)
    {
    }

    #region DASchema overrides

    protected override QueryBuilder BuildCreateQuery()
    {
      // The 1.1 override is not called, so the script holds only the 1.2 stored-procedure
      // resource, appended to an empty builder.
      return Storage.CreateQueryBuilder() + BaseSchemaRes_1_2.storedprocs;
    }

    #endregion

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger(@"OBVATO.Core.DataAccess.DABaseSchema_1_2");
        }

        return m_logger;
      }
    }
  }
}
