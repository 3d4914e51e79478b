/*
 * Builds the load query for moral actor reports. Each row holds one moral actor's id and name plus
 * array columns for phones, emails, active addresses, id numbers, keywords and properties. Rows
 * are filtered by optional criteria, sorted by name and paged.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Classes;

using System.Data.Common;

namespace OBVATO.Core.DataAccess
{
    /// <summary>
    /// Handles data access for moral actor reports
    /// </summary>
    internal class DAMoralActorReport : DABaseActorReport
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DAMoralActorReport"/> class.
        /// </summary>
        /// <param name="storage">The storage.</param>
        public DAMoralActorReport(DbStorage storage)
            : base(storage, "mar")
        {
            // Adds mappings for the attributes specific to moral actor reports under the same
            // 'mar' prefix passed to the base.
            ConstructMappings("mar", typeof(MoralActorReportAttributes));
        }

        /// <summary>
        /// Builds the load query.
        /// </summary>
        /// <param name="criteria">The criteria.</param>
        /// <param name="sortDescriptor">The sort descriptor.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="limit">The limit.</param>
        /// <returns>Query.</returns>
        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder qb = Storage.CreateQueryBuilder();
            // The actor table is referenced by its plain name here and in the join, which is what
            // the base class subqueries compare their inner actor id against.
            qb += "SELECT " + Column(BusinessEntity.Actor, StandardAttributes.Id, true) + As(StandardAttributes.Id);
            qb += "      ," + Column(BusinessEntity.MoralActor, MoralActorAttributes.Name, true) + As(MoralActorReportAttributes.Name);
            qb += "      ," + BuildPhonesQuery();
            qb += "      ," + BuildEmailsQuery();
            qb += "      ," + BuildAddressesQuery();
            // The moral actor class id limits id numbers, keywords and properties to records
            // attached to moral actors.
            qb += "      ," + BuildIdsQuery(ClassIds.Get(typeof(MoralActor)));
            qb += "      ," + BuildKeywordsQuery(ClassIds.Get(typeof(MoralActor)), 0, BaseReportAttributes.Keywords, BusinessEntity.Actor);
            qb += "      ," + BuildPropertiesQuery(ClassIds.Get(typeof(MoralActor)), BaseReportAttributes.Properties, BusinessEntity.Actor);
            qb += "FROM " + TableName(BusinessEntity.MoralActor);
            qb += "JOIN " + TableName(BusinessEntity.Actor);
            qb += "   ON " + Column(TableName(BusinessEntity.MoralActor), BusinessEntity.Actor, StandardAttributes.Id);
            qb += "       = " + Column(BusinessEntity.Actor, StandardAttributes.Id, true);
            // A null or empty criteria adds no WHERE clause, so every moral actor is returned;
            // otherwise the criteria renders itself against this object's column mappings.
            if (criteria != null && !criteria.IsEmpty)
            {
                qb += "WHERE ";
                qb += criteria.ToString(this);
            }
            qb += "ORDER BY " + Column(MoralActorReportAttributes.Name);
            // Offset and limit default to 0 and are passed to AppendOffsetLimit, which decides the
            // paging clause.
            AppendOffsetLimit(qb, offset, limit);
            return qb;
        }
    }
}
