/*
 * Builds the SELECT that loads an actor report: one row per actor-table record with its id, type
 * and full name, plus phone, email and address columns from inherited builders. An optional
 * filter, a sort and paging are then appended. The constructor registers mappings under the same
 * prefix given to the base, so the As aliases and sort columns resolve against them.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;


namespace OBVATO.Core.DataAccess
{
    internal class DAActorReport: DABaseActorReport
    {
        public DAActorReport(DbStorage storage) : base(storage, "ar") 
        {
            ConstructMappings("ar", typeof(ActorReportAttributes));
        }

      
        #region Virtual methods
        /// <summary>
        /// A null or empty criteria adds no WHERE clause at all, so every actor row is returned.
        /// Otherwise the criteria renders its own condition text and is handed this object to do
        /// it.
        /// </summary>
        protected override void AppendWhereCriteria(QueryBuilder queryBuilder, ICriteria criteria)
        {
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += "WHERE ";
                queryBuilder += criteria.ToString(this);
            }
        }

        public override QueryBuilder BuildLoadQuery(ICriteria criteria, SortDescriptor sortDescriptor, int offset = 0, int limit = 0)
        {
            QueryBuilder commandParameters = Storage.CreateQueryBuilder();

            commandParameters += "SELECT " + Column(BusinessEntity.Actor, StandardAttributes.Id, true) + As(StandardAttributes.Id);
            commandParameters += "      ," + Column(BusinessEntity.Actor, ActorAttributes.Type, true) + As(BaseActorReportAttributes.Type);
            commandParameters += "      ," + Column(BusinessEntity.Actor, ActorAttributes.FullName, true) + As(ActorReportAttributes.Name);
            commandParameters += "      ," + BuildPhonesQuery();
            commandParameters += "      ," + BuildEmailsQuery();
            commandParameters += "      ," + BuildAddressesQuery();

            commandParameters += "FROM " + TableName(BusinessEntity.Actor);

            // where criteria
            AppendWhereCriteria(commandParameters, criteria);

            // With no sort entries the report orders by the Name alias. sortDescriptor must not be
            // null, because its Count is read directly.
            if (sortDescriptor.Count == 0)
            {
                commandParameters += "ORDER BY " + Column(ActorReportAttributes.Name);
            }
            else
            { 
                AppendSortExpression(commandParameters, null, sortDescriptor);
            }


            AppendOffsetLimit(commandParameters, offset, limit);
            return commandParameters;
        }
        #endregion

    }
}
