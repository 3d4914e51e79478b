/*
 * Plain data holder for an invitation: matter and actor ids, an optional template id, entity key,
 * email, status as an EntityInviteStatus and optional start and end dates.
 */
using System;
using OBVATO.Core.DataObjects;

namespace OBVATO.WebApi.Client
{
    //Class maps with the OBVATO.Core Model EntityInviteModel
    public class EntityInviteModel
    {
        public int Id { get; set; }
        public int MatterId { get; set; }
        public int ActorId { get; set; }
        public int? EntityTemplateId { get; set; }
        public string EntityKey { get; set; }
        public string Email { get; set; }
        public EntityInviteStatus InvitationStatus { get; set; }
        public DateTime? Start { get; set; }
        public DateTime? End { get; set; }
    }
}
