/*
 * Builds the SQL for a report over published files, joining each file to the matter it is linked
 * to, that matter's actors and client, and its file definition. BuildVirtualTableQuery produces
 * the joined source, which the load, count and attribute queries all place after FROM before they
 * append the caller's criteria. The load query selects a fixed column list and the attribute query
 * selects only the requested columns. Both sort newest publication first by default and then apply
 * offset and limit. Every selected column is aliased to its report attribute name.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Storage;
using OBVATO.Core.Filter;
using System.Collections;
using OBVATO.Classes;


namespace OBVATO.Core.DataAccess
{
  /// <summary>
  /// Data access specific to file_report
  /// </summary>
  internal class DAPublishedFileReport : DataAccessCollector
  {
    #region Public methods

    /// <summary>
    /// Given both to the base collector and to ConstructMappings, along with
    /// PublishedFileReportAttributes as the attribute set.
    /// </summary>
    public const string c_Prefix = "pfr";

    public DAPublishedFileReport(DbStorage storage)
    : base(storage, c_Prefix, typeof(PublishedFileReportAttributes))
    {
      ConstructMappings(c_Prefix, typeof(PublishedFileReportAttributes));
    }

    /// <summary>
    /// Each column is read from its joined source and aliased to a report attribute; for example,
    /// the published file's LastPublish is returned as PublishedDate. Matter, client and actor
    /// columns come through LEFT JOINs, so they are null for a file that is not linked to a matter.
    /// </summary>
    public override DataObjects.QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += "SELECT ";
      sql += Column(PublishingEntity.PublishedFile, StandardAttributes.Id, true) + " AS " + Column(StandardAttributes.Id) + ", ";
      sql += Column(PublishingEntity.PublishedFile, PublishedFileAttributes.Name, true) + " AS " + Column(PublishedFileReportAttributes.Name) + ", ";
      sql += Column(PublishingEntity.PublishedFile, PublishedFileAttributes.FileFormat, true) + " AS " + Column(PublishedFileReportAttributes.FileFormat) + ", ";
      sql += Column(PublishingEntity.FileDefinition, FileDefinitionAttributes.FileType, true) + " AS " + Column(PublishedFileReportAttributes.FileDefinitionType) + ", ";
      sql += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(PublishedFileReportAttributes.MatterId) + ", ";
      sql += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(PublishedFileReportAttributes.MatterNumber) + ", ";
      sql += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(PublishedFileReportAttributes.MatterDescription) + ", ";
      // Actor columns are qualified by the join aliases from BuildVirtualTableQuery, and these
      // strings must match the aliases there.
      sql += Column("client_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(PublishedFileReportAttributes.MatterClientName) + ", ";
      sql += Column("responsible_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(PublishedFileReportAttributes.MatterResponsibleName) + ", ";
      sql += Column("client_responsible_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(PublishedFileReportAttributes.MatterClientResponsibleName) + ", ";
      // These ids come from the aliased actor rows, so they are null when no actor row matches,
      // while ERDActorId below is read straight from the matter.
      sql += Column("responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(PublishedFileReportAttributes.MatterResponsibleId) + ", ";
      sql += Column("client_responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id) + " AS " + Column(PublishedFileReportAttributes.MatterClientResponsibleId) + ", ";
      sql += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, true) + " AS " + Column(PublishedFileReportAttributes.MatterType) + ", ";
      // ERDActorId comes from the matter's ResponsibleId, and ERCActorId comes from the joined
      // client's ResponsibleActorId.
      sql += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " AS " + Column(PublishedFileReportAttributes.ERDActorId) + ", ";
      sql += Column(IndexedDataEntity.Client, IndexedClientAttributes.ResponsibleActorId, true) + " AS " + Column(PublishedFileReportAttributes.ERCActorId) + ", ";
      sql += Column(PublishingEntity.PublishedFile, PublishedFileAttributes.LastPublish, true) + " AS " + Column(PublishedFileReportAttributes.PublishedDate) + ", ";
      sql += Column(PublishingEntity.PublishedFile, TrackingAttributes.ModifiedBy, true) + " AS " + Column(PublishedFileReportAttributes.ModifiedBy) + ", ";
      sql += Column(PublishingEntity.PublishedFile, PublishedFileAttributes.Comments, true) + " AS " + Column(PublishedFileReportAttributes.Comments) + ", ";
      // The last column has no trailing comma before FROM; a new column appended here needs the
      // separator moved.
      sql += Column(PublishingEntity.PublishedFile, PublishedFileAttributes.ExpirationDate, true) + " AS " + Column(PublishedFileReportAttributes.ExpirationDate);
      sql += " FROM ";
      sql += BuildVirtualTableQuery();
      // Null or empty criteria add no filter; otherwise the criteria are rendered through this
      // collector after the WHERE or AND connector.
      if ((criteria != null) && (!criteria.IsEmpty))
      {
        sql.AppendWhereOrAnd();
        sql += criteria.ToString(this);
      }
      // sortDescriptor is read without a null check, so callers pass an empty descriptor rather
      // than null; an empty one falls back to the newest LastPublish first.
      if (sortDescriptor.Count == 0)
      {
        sql += "ORDER BY " + Column(PublishingEntity.PublishedFile, PublishedFileAttributes.LastPublish, true) + " DESC ";
      }
      else
      {
        AppendSortExpression(sql, null, sortDescriptor);
      }
      AppendOffsetLimit(sql, offset, limit, false);
      return sql;
    }

    /// <summary>
    /// Uses the same joined source and criteria as the load query but has no ordering or paging, so
    /// the count covers the rows that load pages through.
    /// </summary>
    public override DataObjects.QueryBuilder BuildCountQuery(ICriteria criteria)
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += "SELECT COUNT(*) ";
      sql += " FROM ";
      sql += BuildVirtualTableQuery();
      if ((criteria!=null) && (!criteria.IsEmpty))
      {
        sql.AppendWhereOrAnd();
        sql += criteria.ToString(this);
      }
      return sql;
    }

    /// <summary>
    /// Emits only the requested attributes, in the caller's order, with the same aliases as the
    /// load query; firstColumn keeps the comma off the first column.
    /// </summary>
    public override DataObjects.QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += "SELECT ";
      bool firstColumn = true;
      foreach (Enum attribute in attributes)
      {
        if (!firstColumn)
        {
          sql += ", ";
        }
        else
        {
          firstColumn = false;
        }
        if (attribute.Equals(StandardAttributes.Id))
        {
          sql += Column(PublishingEntity.PublishedFile, StandardAttributes.Id, true)+" AS "+Column(StandardAttributes.Id);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.Name))
        {
          sql += Column(PublishingEntity.FileDefinition, FileDefinitionAttributes.Name, true) + " AS " + Column(PublishedFileReportAttributes.Name);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.FileDefinitionType))
        {
          sql += Column(PublishingEntity.FileDefinition, FileDefinitionAttributes.FileType, true) + " AS " + Column(PublishedFileReportAttributes.FileDefinitionType);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.MatterId))
        {
          sql += Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " AS " + Column(PublishedFileReportAttributes.MatterId);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.MatterNumber))
        {
          sql += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Number, true) + " AS " + Column(PublishedFileReportAttributes.MatterNumber);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.MatterDescription))
        {
          sql += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Description, true) + " AS " + Column(PublishedFileReportAttributes.MatterDescription);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.MatterType))
        {
          sql += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.Type, true) + " AS " + Column(PublishedFileReportAttributes.MatterType);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.ERDActorId))
        {
          sql += Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true) + " AS " + Column(PublishedFileReportAttributes.ERDActorId);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.ERCActorId))
        {
          sql += Column(IndexedDataEntity.Client, IndexedClientAttributes.ResponsibleActorId, true) + " AS " + Column(PublishedFileReportAttributes.ERCActorId);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.PublishedDate))
        {
          sql += Column(PublishingEntity.PublishedFile, PublishedFileAttributes.LastPublish, true) + " AS " + Column(PublishedFileReportAttributes.PublishedDate);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.ModifiedBy))
        {
          sql += Column(PublishingEntity.PublishedFile, TrackingAttributes.ModifiedBy, true) + " AS " + Column(PublishedFileReportAttributes.ModifiedBy);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.FileFormat))
        {
          sql += Column(PublishingEntity.PublishedFile, PublishedFileAttributes.FileFormat, true) + " AS " + Column(PublishedFileReportAttributes.FileFormat);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.MatterClientName))
        {
          sql += Column("client_actor", IndexedDataEntity.Actor, IndexedActorAttributes.Name) + " AS " + Column(PublishedFileReportAttributes.MatterClientName);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.Comments))
        {
          sql += Column(PublishingEntity.PublishedFile, PublishedFileAttributes.Comments, true) + " AS " + Column(PublishedFileReportAttributes.Comments);
        }
        else if (attribute.Equals(PublishedFileReportAttributes.ExpirationDate))
        {
          sql += Column(PublishingEntity.PublishedFile, PublishedFileAttributes.ExpirationDate, true) + " AS " + Column(PublishedFileReportAttributes.ExpirationDate);
        }
      }
      sql += " FROM ";
      sql += BuildVirtualTableQuery();
      if ((criteria != null) && (!criteria.IsEmpty))
      {
        sql.AppendWhereOrAnd();
        sql += criteria.ToString(this);
      }
      // Same default order as the load query, so both return pages in the same sequence.
      if (sortDescriptor.Count == 0)
      {
        sql += "ORDER BY " + Column(PublishingEntity.PublishedFile, PublishedFileAttributes.LastPublish, true) + " DESC ";
      }
      else
      {
        AppendSortExpression(sql, null, sortDescriptor);
      }
      AppendOffsetLimit(sql, offset, limit, false);
      return sql;
    }

    /// <summary>
    /// Returns the joined source as a string, starting with published files and LEFT JOINs to
    /// matter, three actor aliases, file definition and client.
    /// </summary>
    public override string BuildVirtualTableQuery()
    {
      QueryBuilder sql = Storage.CreateQueryBuilder();
      sql += TableName(PublishingEntity.PublishedFile);
      // The matter is joined only when the link's class id is among those that
      // ClassIds.GetDerivedClassIds gives for Matter, so a file linked to another class keeps null
      // matter columns; the id list is formatted into the statement by FormatParam.
      sql += " LEFT JOIN "+TableName(IndexedDataEntity.Matter)
      +" ON "+Column(IndexedDataEntity.Matter, StandardAttributes.Id, true)
      +" = "+Column(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToObjectId, true)
      +" AND "+Column(PublishingEntity.PublishedFile, PublishedFileAttributes.LinkToClassId, true)+" IN "+
        sql.FormatParam(ClassIds.GetDerivedClassIds(typeof(Matter), true), true);
      // The actor table is joined three times under different aliases, for the matter's client
      // actor, its responsible and its ERC actor; the Column calls in the queries depend on these
      // alias strings.
      sql += "LEFT JOIN "+TableName(IndexedDataEntity.Actor)+" AS client_actor"
      +" ON "+Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true)
      +" = "+Column("client_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
      sql += "LEFT JOIN "+TableName(IndexedDataEntity.Actor)+" AS responsible_actor"
      +" ON "+Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true)
      +" = "+Column("responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
      sql += "LEFT JOIN "+TableName(IndexedDataEntity.Actor)+" AS client_responsible_actor"
      +" ON "+Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true)
      +" = "+Column("client_responsible_actor", IndexedDataEntity.Actor, StandardAttributes.Id);
      sql
      +=" LEFT JOIN "+TableName(PublishingEntity.FileDefinition)
      +" ON "+Column(PublishingEntity.FileDefinition, StandardAttributes.Id, true)
      +" = "+Column(PublishingEntity.PublishedFile, PublishedFileAttributes.DefinitionId, true);
      // The client row is found through the matter's client actor id, so it is null whenever the
      // matter join found nothing.
      sql
      +=" LEFT JOIN "+TableName(IndexedDataEntity.Client)
      +" ON "+Column(IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true)
      +" = "+Column(IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true);
      // The trailing semicolon is trimmed because this text is placed after FROM and followed by a
      // filter, ordering and paging.
      return sql.CommandText.TrimEnd(';');
    }

    #endregion
  }

}
