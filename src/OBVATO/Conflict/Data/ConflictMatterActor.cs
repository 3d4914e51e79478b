/*
 * Joins a matter to an actor through MatterId and ActorId, with a relation type and id, plus an
 * optional opposite-party flag, source actor, position and metadata.
 */
namespace OBVATO.Conflict.Data
{
    public class ConflictMatterActor
    {
        public int MatterId { get; set; }
        public int ActorId { get; set; }
        public int RelationType { get; set; }
        public int RelationId { get; set; }
        public bool? IsOppositeParty { get; set; }
        public int? FromActorId { get; set; }
        public int? PositionType { get; set; }
        public int? PositionId { get; set; }
        public string MetaData { get; set; }
    }
}
