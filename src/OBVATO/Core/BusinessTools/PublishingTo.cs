/*
 * Holds the target of a publication: actor id, display name, a roles string and the IsCorpoRole
 * flag. One constructor copies the id and name from an Actor, the other takes them directly.
 */
using OBVATO.Core.DataObjects;

namespace OBVATO.Core.BusinessTools
{
    public class PublishingTo
    {
        public PublishingTo(Actor _actor, string _roles, bool isCorpoRole = false)
        {
            // A null _actor throws here.
            ActorId = _actor.Id;
            ActorName = _actor.DisplayName;
            ActorRoles = _roles;
            IsCorpoRole = isCorpoRole;
        }

        public PublishingTo(int _actorId, string _actorName, string _roles, bool isCorpoRole = false)
        {
            ActorId = _actorId;
            ActorName = _actorName;
            ActorRoles = _roles;
            IsCorpoRole = isCorpoRole;
        }

        public int ActorId { get; set; }
        public string ActorName { get; set; }
        public string ActorRoles { get; set; }
        public bool IsCorpoRole { get; set; }
    }
}
