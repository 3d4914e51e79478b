/*
 * Links an actor, through ActorId, to a client number, with optional nullable ids and metadata
 * text.
 */
namespace OBVATO.Conflict.Data
{
    public class ConflictClient
    {
        public int Id { get; set; }
        public int ActorId { get; set; }
        public int? ErcId { get; set; }
        public string ClientNumber { get; set; }
        public int? RespondantId { get; set; }
        public string MetaData { get; set; }
    }
}
