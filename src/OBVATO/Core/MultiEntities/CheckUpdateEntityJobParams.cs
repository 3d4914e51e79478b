namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Parameters of a "CheckUpdateEntityJob" (JSON in the job): the scheduled update to check.
    /// </summary>
    public class CheckUpdateEntityJobParams
    {
        public int ScheduledUpdateId { get; set; }
    }
}
