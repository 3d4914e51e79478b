/*
 * Describes a matter: its number, its description, optional open and close dates, optional client
 * actor and matter type ids, metadata text and a deleted flag.
 */
using System;

namespace OBVATO.Conflict.Data
{
    public class ConflictMatter
    {
        public int Id { get; set; }
        public string MatterNumber { get; set; }
        public int? ErdId { get; set; }
        public string Description { get; set; }
        public DateTime? OpenedOn { get; set; }
        public DateTime? ClosedOn { get; set; }
        public int? ClientActorId { get; set; }
        public string MetaData { get; set; }
        public bool Deleted { get; set; }
        public int? MatterTypeId { get; set; }
    }
}
