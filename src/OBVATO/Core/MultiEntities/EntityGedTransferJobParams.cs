/*
 * Holds the parameters of a GED transfer job on one entity, namely the entity id and an end time,
 * with a check that the job can run.
 */
using System;

namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Parameters to schedule a job for entity GED Transfer. This job perform the Ged Transfer on a single entity, given the paramters
    /// </summary>
    public class EntityGedTransferJobParams
	{
        /// <summary>
        /// Entity identifier.
        /// </summary>
        /// <value>
        /// Unique identifier used to identify the entity, from the administration database.
        /// </value>
        public int EntityId { get; set; }
        /// <summary>
        /// Ending date of the transfer
        /// </summary>
        /// <value>
        /// DateTime when the transfer is done, based on the availability of the server when the job is scheduled
        /// </value>
        public DateTime EndTime { get; set; }
        /// <summary>
        /// Validates that an entity identifier is set
        /// </summary>
        /// <returns>
        /// The status of the validity of the job
        /// </returns>
        public bool IsValid()
        {
            // Only the id is checked. EndTime takes no part, so a default DateTime still passes
            // whenever EntityId is 1 or more.
            return EntityId > 0;
        }
    }
}
