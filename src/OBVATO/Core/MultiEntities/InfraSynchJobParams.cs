namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Parameters of an "InfraSynchJob" (JSON in the job): the object to send to the infra hub
    /// again, by class and id, whether it was deleted, and how many times it was tried.
    /// </summary>
    public class InfraSynchJobParams
    {
        public int ObjectClassId { get; set; }

        public int ObjectId { get; set; }

        public bool IsDeleted { get; set; }

        public int NumAttempts { get; set; }
    }
}
