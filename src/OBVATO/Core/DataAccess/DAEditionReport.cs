/*
 * Builds the edition report from one virtual table. BuildVirtualTableQuery gives the edition table
 * with its own WHERE, and AppendWhereCriteria adds the caller's criteria with AND. Source maps
 * each report attribute to its edition column. Load and count share that FROM and WHERE, and the
 * load adds a sort and paging through the base.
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
    /// The list of the editions (multi_entities.edition, deleted ones left out): name, whether
    /// active, licence id. Without a sort the editions come by name.
    /// </summary>
    internal class DAEditionReport : DataAccessCollector
    {
        /// <summary>
        /// Given both to the base and to ConstructMappings, so the report's column names come from
        /// it.
        /// </summary>
        public const string c_Prefix = "edtr";

        private Logger m_logger;

        public DAEditionReport(DbStorage storage) : base(storage, c_Prefix, typeof(EditionReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(EditionReportAttributes));
        }

        /// <summary>
        /// The language of the caller (the names of the editions are not translated).
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Made on first read and kept in m_logger.
        /// </summary>
        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAEditionReport")); } }

        /// <summary>
        /// The column of the edition table that each report attribute reads.
        /// </summary>
        private string Source(Enum attribute)
        {
            // Attributes not listed here give null and are left out of the SELECT.
            if (attribute.Equals(StandardAttributes.Id))
                return Column(MultiEntitiesEnum.Edition, StandardAttributes.Id, true);
            if (attribute.Equals(EditionReportAttributes.Name))
                return Column(MultiEntitiesEnum.Edition, EditionAttributes.Name, true);
            if (attribute.Equals(EditionReportAttributes.IsActive))
                return Column(MultiEntitiesEnum.Edition, EditionAttributes.IsActive, true);
            if (attribute.Equals(EditionReportAttributes.LicenceExternalId))
                return Column(MultiEntitiesEnum.Edition, EditionAttributes.LicenceExternalId, true);
            return null;
        }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // The load asks for all four report attributes.
            return BuildAttributeQuery(new Enum[] { StandardAttributes.Id, EditionReportAttributes.Name, EditionReportAttributes.IsActive, EditionReportAttributes.LicenceExternalId },
                criteria, sortDescriptor, offset, limit);
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();
            var columns = new List<string>();
            foreach (Enum attribute in attributes)
            {
                string source = Source(attribute);
                // Each edition column is renamed to the report's column for the attribute.
                if (source != null)
                    columns.Add(source + " AS " + Column(attribute));
            }
            query += "SELECT " + string.Join(", ", columns);
            query += "FROM " + BuildVirtualTableQuery();
            // The virtual table ends with its WHERE, so the criteria follow with AND.
            AppendWhereCriteria(query, criteria);

            // With no sort given, editions come by name ascending; a given sort replaces that
            // order.
            if (sortDescriptor == null || sortDescriptor.Count == 0)
                query += "ORDER BY " + Column(MultiEntitiesEnum.Edition, EditionAttributes.Name, true) + " ASC ";
            else
                AppendSortExpression(query, null, sortDescriptor);

            AppendOffsetLimit(query, offset, limit);
            return query;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var query = Storage.CreateQueryBuilder();
            // Counts over the same table and criteria, without sort or paging, so it matches the
            // unpaged load.
            query += "SELECT COUNT(*) FROM " + BuildVirtualTableQuery();
            AppendWhereCriteria(query, criteria);
            return query;
        }

        /// <summary>
        /// The edition table with its deleted rows left out; it ends with its WHERE clause, so the
        /// criteria follow with AND.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var query = Storage.CreateQueryBuilder();
            query += TableName(MultiEntitiesEnum.Edition);
            // The deleted test is the only condition here, so every listed edition is one not
            // marked deleted.
            query += "WHERE " + Column(MultiEntitiesEnum.Edition, TrackingAttributes.Deleted, true) + " = " + query.FormatParam(false);
            return query.CommandText;
        }

        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            // Null or empty criteria add nothing.
            if (criteria != null && !criteria.IsEmpty)
                queryBuilder += " AND " + criteria.ToString(this);
        }
    }
}
