/*
 * Writes the FROM body for aging figures grouped by matter. Activities are joined to their
 * definition, their matter, and the matter's client, ERC and responsible actors under separate
 * aliases. A localized label for the matter's pricing mode and the invoice's sub-ledger
 * transaction are joined as well, followed by WHERE and the shared outstanding-activity filter.
 * Language is read while the join text is written, so it must be set first.
 */
using System;

using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Collection;

namespace OBVATO.Core.DataAccess {
    internal class DATECAgingByMatterAggregate : DATECAgingBaseAggregate {
        public DATECAgingByMatterAggregate( DbStorage storage )
            : base( storage ) {
        }

        /// <summary>
        /// Language code that selects which pricing mode label row is joined.
        /// </summary>
        public String Language { get; set; }

        protected override void AppendFromTable( QueryBuilder queryBuilder ) {
            queryBuilder += TableName( IndexedDataEntity.Activity );
            queryBuilder += $"LEFT JOIN {TableName( EventEntity.ActivityDefinition )} ON {Column( EventEntity.ActivityDefinition, StandardAttributes.Id, true )} = {Column( IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true )}";
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.Matter )} ON {Column( IndexedDataEntity.Matter, StandardAttributes.Id, true )} = {Column( IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true )}";
            // The actor table is joined three times, so each join needs its own alias;
            // client_actor, erc_actor and erd_actor must match the names passed to Column.
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.Actor )} AS client_actor ON {Column( "client_actor", IndexedDataEntity.Actor, StandardAttributes.Id )} = {Column( IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true )}";
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.Actor )} AS erc_actor ON {Column( "erc_actor", IndexedDataEntity.Actor, StandardAttributes.Id )} = {Column( IndexedDataEntity.Matter, IndexedMatterAttributes.ERCActorId, true )}";
            // The erd_actor alias is reached through the matter's ResponsibleId.
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.Actor )} AS erd_actor ON {Column( "erd_actor", IndexedDataEntity.Actor, StandardAttributes.Id )} = {Column( IndexedDataEntity.Matter, IndexedMatterAttributes.ResponsibleId, true )}";
            // Picks the system string of type matter_pricing_mode whose SystemId equals the
            // matter's pricing mode, in the requested Language. Because this is a LEFT JOIN, a
            // missing label leaves nulls rather than dropping the activity.
            queryBuilder += $"LEFT JOIN {TableName( ListEntity.SystemString )} ON {Column( ListEntity.SystemString, SystemStringAttributes.Type, true )} = {queryBuilder.FormatParam( "matter_pricing_mode" )} AND {Column( ListEntity.SystemString, SystemStringAttributes.SystemId, true )} = {Column( IndexedDataEntity.Matter, IndexedMatterAttributes.PricingMode, true )} AND {Column( ListEntity.SystemString, SystemStringAttributes.Language, true )} = {queryBuilder.FormatParam( Language )}";
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.SubLedgerTransaction )} ON {Column( IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true )} = {Column( IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true )}";
            queryBuilder += " WHERE ";
            AppendDefaultWhere( queryBuilder );
        }
    }
}
