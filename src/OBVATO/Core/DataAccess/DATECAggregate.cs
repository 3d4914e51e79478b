/*
 * Builds a single aggregate query that sums the PlanifiedTime, RealTime, Honoraires, Quantity and
 * Debours columns of the activities matching a criteria. BuildLoadQuery writes the five sums, then
 * AppendFromTable supplies the joins, then the optional WHERE clause; with no GROUP BY, the result
 * is one row of totals.
 */
namespace OBVATO.Core.DataAccess
{
    using OBVATO.Core.DataObjects;
    using OBVATO.Core.Filter;
    using OBVATO.Core.Storage;

    /// <summary>
    /// Gère l'accès aux informations agrégées des heures planifiées et réelles.
    /// </summary>
    internal class DATECAggregate : DataAccessAggregation
    {
        /// <summary>
        /// Le préfixe de l'entité.
        /// </summary>
        public const string c_Prefix = "teca";

        /// <summary>
        /// Intialise une nouvelle instance de la classe <see cref="DATECAggregate"/>.
        /// </summary>
        /// <param name="storage">Le pilote de base de données.</param>
        public DATECAggregate(DbStorage storage)
            : base(storage, c_Prefix, typeof(TECAggregateAttributes))
        {
        }

        /// <summary>
        /// Construit la requête pour charger.
        /// </summary>
        /// <param name="criteria">Le critère utilisé pour la recherche.</param>
        /// <returns>La requête construite.</returns>
        protected override QueryBuilder BuildLoadQuery(ICriteria criteria)
        {
            QueryBuilder queryBuilder = this.Storage.CreateQueryBuilder();
            queryBuilder += "SELECT ";
            // Each sum comes from the builder's AggregateFunction helper, aliased after a
            // TECAggregateAttributes member; the appended commas are the only separators, so a new
            // sum needs its own.
            queryBuilder += queryBuilder.AggregateFunction(AggregateFunctions.Sum, this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.PlanifiedTime, true), this.Column(TECAggregateAttributes.SumPlanifiedTime));
            queryBuilder += ",";
            queryBuilder += queryBuilder.AggregateFunction(AggregateFunctions.Sum, this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.RealTime, true), this.Column(TECAggregateAttributes.SumRealTime));
            queryBuilder += ",";
            queryBuilder += queryBuilder.AggregateFunction(AggregateFunctions.Sum, this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Honoraires, true), this.Column(TECAggregateAttributes.SumHonoraires));
            queryBuilder += ",";
            queryBuilder += queryBuilder.AggregateFunction(AggregateFunctions.Sum, this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Quantity, true), this.Column(TECAggregateAttributes.SumQuantity));
            queryBuilder += ",";
            queryBuilder += queryBuilder.AggregateFunction(AggregateFunctions.Sum, this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.Debours, true), this.Column(TECAggregateAttributes.SumDebours));

            queryBuilder += "FROM ";
            this.AppendFromTable(queryBuilder);

            // Null or empty criteria gives totals over every joined activity row.
            if (criteria != null && !criteria.IsEmpty)
            {
                queryBuilder += "WHERE ";
                queryBuilder += criteria.ToString(this);
            }

            return queryBuilder;
        }

        /// <summary>
        /// Permet d'ajouter la clause pour le from.
        /// </summary>
        /// <param name="queryBuilder">Le queryBuilder en cours.</param>
        private void AppendFromTable(QueryBuilder queryBuilder)
        {
            queryBuilder += this.TableName(IndexedDataEntity.Activity);
            // The inner joins to matter, InfoBureau and activity definition drop activities
            // lacking any of these from the totals; the LEFT JOIN to SubLedgerTransaction on
            // InvoiceId keeps activities whose InvoiceId matches no transaction while letting
            // criteria test transaction columns.
            queryBuilder += "JOIN " + this.TableName(IndexedDataEntity.Matter) + " ON " + this.Column(IndexedDataEntity.Matter, StandardAttributes.Id, true) + " = " + this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true);
            queryBuilder += "JOIN " + this.TableName(BusinessEntity.InfoBureau) + " ON " + this.Column(BusinessEntity.InfoBureau, StandardAttributes.Id, true) + " = " + this.Column(IndexedDataEntity.Matter, IndexedMatterAttributes.InfoBureauId, true);
            queryBuilder += "JOIN " + this.TableName(EventEntity.ActivityDefinition) + " ON " + this.Column(EventEntity.ActivityDefinition, StandardAttributes.Id, true) + " = " + this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true);
            queryBuilder += "LEFT JOIN " + this.TableName(IndexedDataEntity.SubLedgerTransaction) + " ON " + this.Column(IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true) + " = " + this.Column(IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true);
        }
    }
}
