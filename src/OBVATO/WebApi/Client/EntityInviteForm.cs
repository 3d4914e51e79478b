using OBVATO.Core.DataObjects;
using System;

namespace OBVATO.WebApi.Client
{
    /// <summary>
    /// Invitation state that is exchanged during the entity invitation process.
    /// </summary>
    public class EntityInviteForm
    {
        public string ServiceApiKey { get; set; }
        /// <summary>
        /// What is the code used by the CMS to manage entities.
        /// </summary>
        public string EntityManagementKey { get; set; }
        /// <summary>
        /// Id of the invitation record itself.
        /// </summary>
        public int EntityInviteId { get; set; }
        /// <summary>
        /// What service action will be taken after the invitation is accepted.
        /// </summary>
        public string ActionKey { get; set; }
        /// <summary>
        /// True if account creation is allowed.
        /// </summary>
        public bool CanCreate { get; set; }
        /// <summary>
        /// Optional id of the job that sends the invitation email.
        /// </summary>
        public int? SendEmailJobId { get; set; }
        /// <summary>
        /// The EntityTemplate used to create the entity at the end of the invitation.
        /// </summary>
        public int? EntityTemplateId { get; set; }
        /// <summary>
        /// Unique key of the newly created or renewed entity
        /// </summary>
        public string EntityKey { get; set; }
        /// <summary>
        /// Email of the invitation
        /// </summary>
        public string Email { get; set; }
        /// <summary>
        /// Current status, using the core EntityInviteStatus enum.
        /// </summary>
        public EntityInviteStatus InvitationStatus { get; set; }
        public DateTime? InvitationDate { get; set; }
        /// <summary>
        /// Together with InvitationDate, this gives the invitation's validity period.
        /// </summary>
        public DateTime? ExpirationDate { get; set; }
        /// <summary>
        /// Start/End of the entity is calculated at the end of the process to take into acount the invitation expiration date.
        /// </summary>
        public DateTime? EntityStart { get; set; }
        /// <summary>
        /// Start/End of the entity is calculated at the end of the process to take into acount the invitation expiration date.
        /// </summary>
        public DateTime? EntityEnd { get; set; }
        /// <summary>
        /// Optional properties.
        /// </summary>
        public string ActorTitle { get; set; }
        /// <summary>
        /// Optional, like ActorTitle.
        /// </summary>
        public string ActorFirstName { get; set; }
        public string ActorLastName { get; set; }
        /// <summary>
        /// Language in which the invitation (and the related entity) must be sent.
        /// </summary>
        public string Language { get; set; }
    }
}
