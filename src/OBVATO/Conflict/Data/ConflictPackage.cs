/*
 * Bundles one entity's conflict data as lists of actors, relations, clients, matters, matter-actor
 * links and matter types.
 */
using System.Collections.Generic;

namespace OBVATO.Conflict.Data
{
    public class ConflictPackage
    {
        /// <summary>
        /// Every collection and the entity start out non-null and empty, so callers can add items
        /// at once; the public setters can still replace them with null.
        /// </summary>
        public ConflictPackage()
        {
            ConflictEntity = new ConflictEntity();
            Actors = new List<ConflictActor>();
            Relations = new List<ConflictRelation>();
            Clients = new List<ConflictClient>();
            Matters = new List<ConflictMatter>();
            MatterActors = new List<ConflictMatterActor>(); 
            MatterTypes = new List<ConflictMatterType>();
        }
        public ConflictEntity ConflictEntity { get; set; }
        public List<ConflictActor> Actors { get; set; }
        public List<ConflictRelation> Relations { get; set; }
        public List<ConflictClient> Clients { get; set; }
        public List<ConflictMatter> Matters { get; set; }
        public List<ConflictMatterActor> MatterActors { get; set; }

        public List<ConflictMatterType> MatterTypes { get; set; }
    }
}
