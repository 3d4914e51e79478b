/*
 * Lists the user logins attached to an actor. Each login whose ActorId equals the actor's id
 * becomes a relation named "user name - actor display name". It is labeled as the actor object and
 * points at the login.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.IxdeVex
{
    public class UserLoginActorRelation : IRelationFinder<Actor>, IRegister
    {
        public IEnumerable<DataRelation> FindRelations(Actor actor)
        {
            List<DataRelation> relations = new List<DataRelation>();
            string objectRef = CoreStrings.UserLoginClassTypeName;

            UserLoginCollection userLogins = new UserLoginCollection(actor.Context);
            DataRelation rel;
            Criteria filter = new Criteria();
            filter.Add(new Criterion(CoreLoginEntity.UserLogin, UserLoginAttributes.ActorId, actor.Id), Criteria.LogicalOperartors.And);
            userLogins.Load(filter);

            // An actor with several logins gets one entry for each login.
            foreach (UserLogin u in userLogins)
            {
                rel = new DataRelation();
                rel.ObjectReference = objectRef;
                // The name reads each login's own Actor for the display name, for example "jdoe -
                // " followed by that name.
                rel.Name = u.UserName + " - " + u.Actor.DisplayName;
                rel.Relations = new List<string>();
                rel.Relations.Add(CoreStrings.ActorObject);
                rel.ObjectId = u.Id;
                rel.Ref = u;

                relations.Add(rel);
            }

            return relations;
        }

        public void Register()
        {
            ActorRelationFinders.RegisterFinder(this);
        }
    }
}
