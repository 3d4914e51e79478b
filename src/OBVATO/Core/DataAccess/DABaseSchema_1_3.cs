/*
 * Declares schema version 1.3 on top of 1.2, changing only the creation script to the 1.3
 * extension resource.
 */
using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Base;

namespace OBVATO.Core.DataAccess
{
  internal class DABaseSchema_1_3 : DABaseSchema_1_2
  {
    private Logger m_logger;

    /// <summary>
    /// Chains to the two-argument constructor with 1.3, so subclasses can pass their own version
    /// through the second constructor instead.
    /// </summary>
    public DABaseSchema_1_3(DbStorage storage)
      : this(storage, new Version(1, 3))
    {
    }

    public DABaseSchema_1_3(DbStorage storage, Version version)
      : base(storage, version)
    {
    }

    #region DASchema overrides

    protected override QueryBuilder BuildCreateQuery()
    {
      return Storage.CreateQueryBuilder() + BaseSchemaRes_1_3.@extension;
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
