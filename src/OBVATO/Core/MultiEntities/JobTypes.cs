namespace OBVATO.Core.MultiEntities
{
    /// <summary>
    /// Types of Jobs
    /// </summary>
    public class JobTypes
    {
        /// <summary>
        /// The Job is a Sendig Email Job
        /// </summary>
        public const string c_SendEmailJobType = "SendEmailJob";

        /// <summary>
        /// Create an entity
        /// </summary>
        public const string c_CreateEntityJobType = "CreateEntityJob";
        /// <summary>
        /// Delete an entity
        /// </summary>
        public const string c_DeleteEntityJobType = "DeleteEntityJob";

        /// <summary>
        /// Entity Ged transfer Job
        /// </summary>
        public const string c_EntityGedTransferJob = "EntityGedTransferJob";

        /// <summary>
        /// Updaing entity
        /// </summary>
        public const string c_UpdateEntityJob = "UpdateEntityJob";

        /// <summary>
        /// Checking entity updates
        /// </summary>
        public const string c_CheckUpdateEntityJob = "CheckUpdateEntityJob";

        /// <summary>
        /// Change User Name Job Type
        /// </summary>
        public const string c_ChangeUserNameJobType = "ChangeUserNameJob";

        /// <summary>
        /// The check chat notification type
        /// </summary>
        public const string c_CheckChatNotificationJob = "CheckChatNotificationJob";

        /// <summary>
        /// The Clone Entity job type
        ///</summary>
        public const string c_CloneEntityJobType = "CloneEntityJob";

        /// <summary>
        /// The infrastructure synchronization job type
        /// </summary>
        public const string c_InfraSynchJobType = "InfraSynchJob";

        /// <summary>
        /// Send notification job type
        /// </summary>
        public const string c_SendNotificationJobType = "SendNotificationJob";
    }
}
