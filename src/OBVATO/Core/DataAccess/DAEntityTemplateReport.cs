/*
 * Builds the SQL of the entity-template report over the multi-entities tables. Every load,
 * attribute and count query starts from BuildVirtualTableQuery: the template table joined to the
 * entity table, already limited to undeleted templates. That is why the caller's criteria are
 * appended with AND rather than WHERE. Source maps each report attribute to a column of one of the
 * two tables, and BuildAttributeQuery aliases that column with the report's own name, so the rows
 * read back under the report attributes. BuildLoadQuery simply asks BuildAttributeQuery for all
 * eight attributes.
 */
using System;
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// The list of the entity templates (deleted ones left out) with the entity each one copies:
    /// template name, whether active, partner entity, and the entity's id, key, name and internal
    /// name. Without a sort they come by template name.
    /// </summary>
    internal class DAEntityTemplateReport : DataAccessCollector
    {
        public const string c_Prefix = "entt";

        private Logger m_logger;

        public DAEntityTemplateReport(DbStorage storage) : base(storage, c_Prefix, typeof(EntityTemplateReportAttributes))
        {
            // Builds the attribute-to-column mappings that Column(attribute) later uses for the AS
            // aliases. It is given the same prefix and enum type as the base constructor.
            ConstructMappings(c_Prefix, typeof(EntityTemplateReportAttributes));
        }

        /// <summary>
        /// Created on first use, then kept in m_logger.
        /// </summary>
        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEntityTemplateReport")); } }

        /// <summary>
        /// The column of the edition table that each report attribute reads.
        /// </summary>
        private string Source(Enum attribute)
        {
            // Compared with Equals because the attributes come from different enum types. The
            // first match wins, and an attribute outside these eight gives null.
            if (attribute.Equals(StandardAttributes.Id))
                return Column(MultiEntitiesEnum.EntityTemplate, StandardAttributes.Id, true);
            if (attribute.Equals(EntityTemplateReportAttributes.EntityTemplateName))
                return Column(MultiEntitiesEnum.EntityTemplate, EntityTemplateAttributes.Name, true);
            if (attribute.Equals(EntityTemplateReportAttributes.IsActive))
                return Column(MultiEntitiesEnum.EntityTemplate, EntityTemplateAttributes.IsActive, true);
            if (attribute.Equals(EntityTemplateReportAttributes.PartnerEntityId))
                return Column(MultiEntitiesEnum.EntityTemplate, EntityTemplateAttributes.PartnerEntityId, true);
            // EntityId reads the entity table's own id, not the template's EntityId column; the
            // join condition makes the two equal anyway.
            if (attribute.Equals(EntityTemplateReportAttributes.EntityId))
                return Column(MultiEntitiesEnum.Entity, StandardAttributes.Id, true);
            if (attribute.Equals(EntityTemplateReportAttributes.EntityKey))
                return Column(MultiEntitiesEnum.Entity, EntityAttributes.Key, true);
            if (attribute.Equals(EntityTemplateReportAttributes.EntityName))
                return Column(MultiEntitiesEnum.Entity, EntityAttributes.Name, true);
            if (attribute.Equals(EntityTemplateReportAttributes.EntityInternalName))
                return Column(MultiEntitiesEnum.Entity, EntityAttributes.InternalName, true);
            // BuildAttributeQuery drops attributes that return null from the select list.
            return null;
        }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // Lists every attribute that Source knows, so a load returns the full row; the Id
            // selected is the template's id, not the entity's.
            return BuildAttributeQuery(new Enum[] { StandardAttributes.Id, EntityTemplateReportAttributes.EntityTemplateName, EntityTemplateReportAttributes.EntityKey,
                EntityTemplateReportAttributes.EntityInternalName, EntityTemplateReportAttributes.EntityName, EntityTemplateReportAttributes.EntityId,
                EntityTemplateReportAttributes.IsActive, EntityTemplateReportAttributes.PartnerEntityId },
                criteria, sortDescriptor, offset, limit);
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();
            var columns = new List<string>();
            foreach (Enum attribute in attributes)
            {
                string source = Source(attribute);
                // An unknown attribute is skipped rather than failing. For example, the entity
                // table's key column comes back aliased under EntityKey's report column.
                if (source != null)
                    columns.Add(source + " AS " + Column(attribute));
            }
            query += "SELECT " + string.Join(", ", columns);
            // The virtual table ends in its own WHERE, which is why AppendWhereCriteria below
            // joins the criteria with AND.
            query += "FROM " + BuildVirtualTableQuery();
            AppendWhereCriteria(query, criteria);

            // Without a sort the rows come by template name ascending. A given sort replaces this
            // order entirely, and no tie-breaker is added.
            if (sortDescriptor == null || sortDescriptor.Count == 0)
                query += "ORDER BY " + Column(MultiEntitiesEnum.EntityTemplate, EntityTemplateAttributes.Name, true) + " ASC ";
            else
                AppendSortExpression(query, null, sortDescriptor);

            // Offset and limit come after ORDER BY, so paging follows the chosen order.
            AppendOffsetLimit(query, offset, limit);
            return query;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var query = Storage.CreateQueryBuilder();
            // Counts over the same join and deleted filter as the load query, so for the same
            // criteria the total matches the rows a load returns.
            query += "SELECT COUNT(*) FROM " + BuildVirtualTableQuery();
            AppendWhereCriteria(query, criteria);
            return query;
        }

        /// <summary>
        /// The templates joined to their entity, deleted templates left out; it ends with its
        /// WHERE clause, so the criteria follow with AND.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var query = Storage.CreateQueryBuilder();
            query += TableName(MultiEntitiesEnum.EntityTemplate);
            // Inner join: a template whose entity row is missing does not appear in the report.
            query += "JOIN " + TableName(MultiEntitiesEnum.Entity) + " ON " + Column(MultiEntitiesEnum.Entity, StandardAttributes.Id, true) + " = " + Column(MultiEntitiesEnum.EntityTemplate, EntityTemplateAttributes.EntityId, true);
            // Only templates whose deleted flag is false are kept. This WHERE is always present,
            // even when the caller gives no criteria.
            query += "WHERE " + Column(MultiEntitiesEnum.EntityTemplate, TrackingAttributes.Deleted, true) + " = " + query.FormatParam(false);
            return query.CommandText;
        }

        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            // Null or empty criteria add nothing, which leaves just the deleted filter.
            if (criteria != null && !criteria.IsEmpty)
                queryBuilder += " AND " + criteria.ToString(this);
        }
    }
}
