/*
 * Writes the FROM body for aging figures grouped by client. Activities are joined to their
 * definition, their matter, the matter's client actor (aliased client_actor), that actor's client
 * row and the invoice's sub-ledger transaction, followed by WHERE and the shared
 * outstanding-activity filter.
 */
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities.Collection;

namespace OBVATO.Core.DataAccess {
    internal class DATECAgingByClientAggregate : DATECAgingBaseAggregate {
        public DATECAgingByClientAggregate( DbStorage storage )
            : base( storage ) {
        }

        protected override void AppendFromTable( QueryBuilder queryBuilder ) {
            queryBuilder += TableName( IndexedDataEntity.Activity );
            // Every join is LEFT, so an activity keeps its row when a related record is missing.
            // The SubLedgerTransaction join must stay, because AppendDefaultWhere compares its
            // date.
            queryBuilder += $"LEFT JOIN {TableName( EventEntity.ActivityDefinition )} ON {Column( EventEntity.ActivityDefinition, StandardAttributes.Id, true )} = {Column( IndexedDataEntity.Activity, IndexedActivityAttributes.DefinitionId, true )}";
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.Matter )} ON {Column( IndexedDataEntity.Matter, StandardAttributes.Id, true )} = {Column( IndexedDataEntity.Activity, IndexedActivityAttributes.MatterId, true )}";
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.Actor )} AS client_actor ON {Column( "client_actor", IndexedDataEntity.Actor, StandardAttributes.Id )} = {Column( IndexedDataEntity.Matter, IndexedMatterAttributes.ClientActorId, true )}";
            // Client is reached through the aliased actor, so the literal alias text must match
            // the one passed to Column.
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.Client )} ON {Column( IndexedDataEntity.Client, IndexedClientAttributes.ActorId, true )} = {Column( "client_actor", IndexedDataEntity.Actor, StandardAttributes.Id )}";
            queryBuilder += $"LEFT JOIN {TableName( IndexedDataEntity.SubLedgerTransaction )} ON {Column( IndexedDataEntity.SubLedgerTransaction, StandardAttributes.Id, true )} = {Column( IndexedDataEntity.Activity, IndexedActivityAttributes.InvoiceId, true )}";
            queryBuilder += " WHERE ";
            AppendDefaultWhere( queryBuilder );
        }
    }
}
