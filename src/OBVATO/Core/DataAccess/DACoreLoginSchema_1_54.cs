/*
 * Version 1.54 adds three columns to the feature permission definition mapping: an object class
 * id, an object id and a parent feature id. The base mapping runs first, and the create query
 * comes from the 1.54 tables script.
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
  /// Version 1.54
  ///   Add ObjectClassId and ObjectId to feature_permission_definition
  ///   Add ParentFeatureId to feature_permission_definition
  /// </summary>
  public class DACoreLoginSchema_1_54 : DACoreLoginSchema_1_53
  {
    #region Public methods

    public DACoreLoginSchema_1_54(DbStorage storage) : this(storage, new Version(1, 54)) { }
    public DACoreLoginSchema_1_54(DbStorage storage, Version version)
    : base(storage, version)
    {
    }
    #endregion

    #region Sql generation

    protected override DataObjects.QueryBuilder BuildCreateQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += CoreLoginSchemaRes_1_54.tables;
      return sql;
    }

    /// <summary>
    /// Base first keeps the earlier definition columns; the three new attributes are then appended,
    /// each with its own snake_case column name.
    /// </summary>
    protected override void BuildFeaturePermissionDefinitionDataMapping(StorageAttributesMapper mapper)
    {
      base.BuildFeaturePermissionDefinitionDataMapping(mapper);
      mapper.AddMapping(FeaturePermissionDefinitionAttributes.ObjectClassId, "object_class_id");
      mapper.AddMapping(FeaturePermissionDefinitionAttributes.ObjectId, "object_id");
      mapper.AddMapping(FeaturePermissionDefinitionAttributes.ParentFeatureId, "parent_feature_id");
    }

    #endregion

    #region Log

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DACoreLoginSchema_1_54");
        }
        return m_logger;
      }
    }

    private Logger m_logger;

    #endregion
  }
}
