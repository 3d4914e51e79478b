/*
 * Extends list schema 1.0 with classification definitions, items and their links, registering four
 * more tables and a creation script. Definitions are linked to object classes, and items belong to
 * a definition and carry parent ids. Item links attach items to individual objects with a rank.
 * The definition and item mappings are virtual so 1.2 can append columns, while the two link
 * mappings are private and fixed.
 */
using System;
using OBVATO.Utilities.Logging;
using OBVATO.Core.Storage;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess.Schema.List;

namespace OBVATO.Core.DataAccess
{
  public class DAListSchema_1_1 : DAListSchema_1_0
  {
    private Logger m_logger;

    public DAListSchema_1_1(DbStorage storage)
      : this(new Version(1, 1), storage)
    {
    }

    /// <summary>
    /// The 1.0 constructor runs first, then these four tables are registered.
    /// </summary>
    public DAListSchema_1_1(Version version, DbStorage storage)
      : base(version, storage)
    {
      RegisterTable(ListEntity.ClassificationDef,         @"list.classification_def",      BuildClassificationDefMapping);
      RegisterTable(ListEntity.ClassificationDefLink,     @"list.classification_def_link", BuildClassificationDefLinkMapping);
      RegisterTable(ListEntity.ClassificationItem,        @"list.classification_item",     BuildClassificationItemMapping);
      RegisterTable(ListEntity.ClassificationItemLink,    @"list.classification_item_link",BuildClassificationItemLinkMapping);
    }

    #region DASchema overrides

    protected override QueryBuilder BuildCreateQuery()
    {
      // The order is tables, then stored procedures, then data, each appended to a fresh builder.
      // The 1.0 script is not chained in.
      return Storage.CreateQueryBuilder() + ListSchemaRes_1_1.tables + ListSchemaRes_1_1.storedprocs + ListSchemaRes_1_1.data;
    }

    protected virtual void BuildClassificationDefMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, @"id");

      AddTrackingMappings(mapper);

      // Definition columns are name, system id, a version timestamp and an editable flag. Version
      // 1.2 calls this method and adds four more.
      mapper.AddMapping(ClassificationDefAttributes.Name, @"name");
      mapper.AddMapping(ClassificationDefAttributes.SystemId, @"system_id");
      mapper.AddMapping(ClassificationDefAttributes.VersionTime, @"version_time");
      mapper.AddMapping(ClassificationDefAttributes.IsEditable,  @"is_editable");
    }

    private void BuildClassificationDefLinkMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, @"id");

      AddTrackingMappings(mapper);

      // Each row ties one definition to one object class.
      mapper.AddMapping(ClassificationDefLinkAttributes.ClassificationDefId, @"classification_def_id");
      mapper.AddMapping(ClassificationDefLinkAttributes.ObjectClassId, @"object_class_id");
    }

    protected virtual void BuildClassificationItemMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, @"id");

      AddTrackingMappings(mapper);

      mapper.AddMapping(ClassificationItemAttributes.ClassificationDefId,   @"classification_def_id");
      mapper.AddMapping(ClassificationItemAttributes.Value,                 @"value");
      // The parent id and selectable flag come from the shared HierarchicalAttributes, which gives
      // items a parent-child structure.
      mapper.AddMapping(HierarchicalAttributes.ParentId,                    @"parent_id");
      mapper.AddMapping(HierarchicalAttributes.IsSelectable,                @"is_selectable");
      mapper.AddMapping(ClassificationItemAttributes.IsActive,              @"is_active");
      mapper.AddMapping(ClassificationItemAttributes.ExternalId,            @"external_id");
    }

    private void BuildClassificationItemLinkMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, @"id");

      AddTrackingMappings(mapper);

      // Rank orders the links. Each row ties one item to one object, given by class id and object
      // id.
      mapper.AddMapping(RankAttributes.Rank,                                @"rank");
      mapper.AddMapping(ClassificationItemLinkAttributes.ClassificationItemId,    @"classification_item_id");
      mapper.AddMapping(ClassificationItemLinkAttributes.ObjectClassId,           @"object_class_id");
      mapper.AddMapping(ClassificationItemLinkAttributes.ObjectId,                @"object_id");
    }

    #endregion

    private Logger Log
    {
      get
      {
        if (m_logger == null)
        {
          m_logger = Logger.GetLogger(@"OBVATO.Core.DataAccess.DAListSchema_1_1");
        }

        return m_logger;
      }
    }
  }
}
