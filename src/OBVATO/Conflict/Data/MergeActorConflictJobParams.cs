/*
 * Adds a target actor and source actor ids to the synch job parameters; IsValid also requires a
 * nonzero ToActorId and at least one FromActorIds entry.
 */
namespace OBVATO.Conflict.Data
{
    public class MergeActorConflictJobParams : SynchConflictJobParams
    {
        public const string c_MergeActorConflictJob = "MergeActorConflictJob";

        public int ToActorId { get; set; }
        public int[] FromActorIds { get; set; }

        public override bool IsValid()
        {
            return base.IsValid() && ToActorId != 0 && FromActorIds != null && FromActorIds.Length > 0;
        }
    }
}
