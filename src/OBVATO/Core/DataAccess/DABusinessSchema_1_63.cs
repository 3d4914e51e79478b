using System;

using OBVATO.Utilities.Logging;
using OBVATO.Core;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.Business;

namespace OBVATO.Core.DataAccess
{
  /// <summary>
  /// Business schema version 1.63. It extends 1.62 by adding two fee columns and replaces the
  /// creation script with the 1.63 one.
  /// </summary>
  internal class DABusinessSchema_1_63 : DABusinessSchema_1_62
  {

    /// <summary>
    /// Pins the version to 1.63. The second constructor lets a later schema pass its own version
    /// through this chain.
    /// </summary>
    public DABusinessSchema_1_63(Storage.DbStorage storage)
      : this(new Version(1, 63), storage)
    {
    }

    public DABusinessSchema_1_63(Version version, Storage.DbStorage storage) : base(version, storage)
    {
    }

    /// <summary>
    /// The base mapping runs first so that every fee column from earlier versions stays mapped.
    /// Only the two columns new in this version are appended after it.
    /// </summary>
    protected override void BuildFeeMapping(StorageAttributesMapper mapper)
    {
      base.BuildFeeMapping(mapper);
      mapper.AddMapping(FeeAttributes.EmployeeIds, "employee_ids");
      mapper.AddMapping(FeeAttributes.MatterTypeIds, "matter_type_ids");
    }

    /// <summary>
    /// The base mapping runs first so that every form column from earlier versions stays mapped;
    /// is_private marks the forms that the public form wizard leaves out.
    /// </summary>
    protected override void BuildFormMapping(StorageAttributesMapper mapper)
    {
      base.BuildFormMapping(mapper);
      mapper.AddMapping(FormAttributes.IsPrivate, "is_private");
    }

    /// <summary>
    /// The stenography columns of 1.39, then the entry's status.
    /// </summary>
    protected override void BuildStenographyMapping(StorageAttributesMapper mapper)
    {
      base.BuildStenographyMapping(mapper);
      mapper.AddMapping(StenographyAttributes.Status, "status");
    }

    /// <summary>
    /// Returns the complete 1.63 table script rather than appending to the base script.
    /// </summary>
    protected override DataObjects.QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += BusinessSchemaRes_1_63.tables;
      return sql;
    }

    #region Log

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DABusinessSchema_1_63");
        }
        return m_logger;
      }
    }

    private Logger m_logger;

    #endregion

  }

}
