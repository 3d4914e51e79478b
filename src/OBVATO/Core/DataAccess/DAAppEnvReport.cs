/*
 * Builds the application-environment report from one virtual table. BuildVirtualTableQuery joins
 * each environment to its translated name and infrastructure and ends with its WHERE.
 * AppendWhereCriteria then adds the caller's criteria with AND, and Source maps each report
 * attribute to the column that feeds it. Load and count share that FROM and WHERE, so their rows
 * agree, while the load also adds a sort and paging. Language must be set before a query is built
 * for the names to follow it.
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
    /// The list of the application environments (deleted ones left out): key, name in the
    /// caller's language (user string "env_app_name", French by default, under the alias "aesa"
    /// that the search criteria name), running state, version, whether it takes scheduled
    /// updates, and its infrastructure (name, key, API). Without a sort they come by key.
    /// </summary>
    internal class DAAppEnvReport : DataAccessCollector
    {
        /// <summary>
        /// The prefix is given both to the base and to ConstructMappings, so the report's column
        /// names come from it.
        /// </summary>
        public const string c_Prefix = "aenr";

        private Logger m_logger;

        public DAAppEnvReport(DbStorage storage) : base(storage, c_Prefix, typeof(AppEnvReportAttributes))
        {
            ConstructMappings(c_Prefix, typeof(AppEnvReportAttributes));
        }

        /// <summary>
        /// Source reads the name through this alias, so it must stay equal to the alias given to
        /// the user-string join.
        /// </summary>
        public const string c_AppEnvStringAlias = "aesa";

        /// <summary>
        /// The language of the names (French when not set).
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// Made on first read and kept in m_logger.
        /// </summary>
        private Logger Log { get { return m_logger ?? (m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAAppEnvReport")); } }

        /// <summary>
        /// The column of the edition table that each report attribute reads.
        /// </summary>
        private string Source(Enum attribute)
        {
            // Attributes not listed here give null and are left out of the SELECT. Name comes from
            // the joined user string, so it is null for an environment with no matching string.
            if (attribute.Equals(StandardAttributes.Id))
                return Column(MultiEntitiesEnum.AppEnvironment, StandardAttributes.Id, true);
            if (attribute.Equals(AppEnvReportAttributes.AppEnvKey))
                return Column(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppEnvKey, true);
            if (attribute.Equals(AppEnvReportAttributes.Name))
                return Column(c_AppEnvStringAlias, ListEntity.UserString, UserStringAttributes.Value);
            if (attribute.Equals(AppEnvReportAttributes.RunningState))
                return Column(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppEnvState, true);
            if (attribute.Equals(AppEnvReportAttributes.AppVersion))
                return Column(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppVersion, true);
            if (attribute.Equals(AppEnvReportAttributes.SupportScheduledUpdates))
                return Column(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.SupportScheduledUpdates, true);
            if (attribute.Equals(AppEnvReportAttributes.InfraName))
                return Column(MultiEntitiesEnum.Infra, InfraAttributes.Name, true);
            if (attribute.Equals(AppEnvReportAttributes.InfraKey))
                return Column(MultiEntitiesEnum.Infra, InfraAttributes.Key, true);
            if (attribute.Equals(AppEnvReportAttributes.InfraWebApi))
                return Column(MultiEntitiesEnum.Infra, InfraAttributes.SynchronizeApi, true);
            return null;
        }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            // The load asks for all nine report attributes, so every column that Source knows
            // appears.
            return BuildAttributeQuery(new Enum[] { StandardAttributes.Id, AppEnvReportAttributes.AppEnvKey, AppEnvReportAttributes.Name, AppEnvReportAttributes.RunningState,
                AppEnvReportAttributes.AppVersion, AppEnvReportAttributes.SupportScheduledUpdates, AppEnvReportAttributes.InfraName, AppEnvReportAttributes.InfraKey, AppEnvReportAttributes.InfraWebApi },
                criteria, sortDescriptor, offset, limit);
        }

        public override QueryBuilder BuildAttributeQuery(IEnumerable<Enum> attributes, ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            var query = Storage.CreateQueryBuilder();
            var columns = new List<string>();
            foreach (Enum attribute in attributes)
            {
                string source = Source(attribute);
                // Each source column is renamed to the report's column for the attribute.
                if (source != null)
                    columns.Add(source + " AS " + Column(attribute));
            }
            query += "SELECT " + string.Join(", ", columns);
            query += "FROM " + BuildVirtualTableQuery();
            // The virtual table already ends with its WHERE, so the criteria are joined to it with
            // AND.
            AppendWhereCriteria(query, criteria);

            // With no sort given, rows come by key ascending; a given sort replaces that order
            // entirely.
            if (sortDescriptor == null || sortDescriptor.Count == 0)
                query += "ORDER BY " + Column(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.AppEnvKey, true) + " ASC ";
            else
                AppendSortExpression(query, null, sortDescriptor);

            AppendOffsetLimit(query, offset, limit);
            return query;
        }

        public override QueryBuilder BuildCountQuery(ICriteria criteria)
        {
            var query = Storage.CreateQueryBuilder();
            // Counts over the same virtual table and criteria, without sort or paging, so it
            // matches the unpaged load.
            query += "SELECT COUNT(*) FROM " + BuildVirtualTableQuery();
            AppendWhereCriteria(query, criteria);
            return query;
        }

        /// <summary>
        /// The environments with their name and infrastructure, deleted ones left out; it ends with
        /// its WHERE clause, so the criteria follow with AND.
        /// </summary>
        public override string BuildVirtualTableQuery()
        {
            var query = Storage.CreateQueryBuilder();
            query += TableName(MultiEntitiesEnum.AppEnvironment);
            // The name join matches the string key, the language (fr when Language is null), the
            // environment's NameId and not-deleted. Keeping the deleted test in ON rather than
            // WHERE still lists an environment, with a null name, when its string is deleted or
            // missing.
            query += "LEFT JOIN " + TableName(ListEntity.UserString) + " AS " + c_AppEnvStringAlias +
                     " ON " + Column(c_AppEnvStringAlias, ListEntity.UserString, UserStringAttributes.Key) + " = " + query.FormatParam("env_app_name") +
                     " AND " + Column(c_AppEnvStringAlias, ListEntity.UserString, UserStringAttributes.Language) + " = " + query.FormatParam(Language ?? "fr") +
                     " AND " + Column(c_AppEnvStringAlias, ListEntity.UserString, UserStringAttributes.ParentId) + " = " + Column(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.NameId, true) +
                     " AND " + Column(c_AppEnvStringAlias, ListEntity.UserString, TrackingAttributes.Deleted) + " = " + query.FormatParam(false);
            // A left join, so an environment without infrastructure is still listed, with null
            // infrastructure columns.
            query += "LEFT JOIN " + TableName(MultiEntitiesEnum.Infra) + " ON " + Column(MultiEntitiesEnum.Infra, StandardAttributes.Id, true) + " = " + Column(MultiEntitiesEnum.AppEnvironment, AppEnvironmentAttributes.InfraId, true);
            query += "WHERE " + Column(MultiEntitiesEnum.AppEnvironment, TrackingAttributes.Deleted, true) + " = " + query.FormatParam(false);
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
