using System;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Parameters of an "UpdateEntityJob" (JSON in the job): the scheduled update to run and the
    /// end of its window.
    /// </summary>
    public class UpdateEntityJobParams
    {
        public int ScheduledUpdateId { get; set; }
        public DateTime EndTime { get; set; }
    }
}
