/*
 * Lists the client records in which an actor plays a part. It loads clients through criteria on
 * ActorId, ResponsibleId and RespondantId against the actor's id. One relation is built per
 * client, named from the client number and the client actor's display name, and its role list
 * names each part the actor plays.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.IxdeVex
{
    public class ClientActorRelation : IRelationFinder<Actor>, IRegister
    {
        public IEnumerable<DataRelation> FindRelations(Actor actor)
        {
            List<DataRelation> relations = new List<DataRelation>();
            string objectRef = CoreStrings.ClientBOClassTypeName;

            ClientBOCollection clients = new ClientBOCollection(actor.Context);
            DataRelation rel;
            Criteria filter = new Criteria();
            // The first criterion is joined with And and the next two with Or. The loop below
            // checks each field again to label the roles.
            filter.Add(new Criterion(MatterEntity.ClientBO, ClientBOAttributes.ActorId, actor.Id), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(MatterEntity.ClientBO, ClientBOAttributes.ResponsibleId, actor.Id), Criteria.LogicalOperartors.Or);
            filter.Add(new Criterion(MatterEntity.ClientBO, ClientBOAttributes.RespondantId, actor.Id), Criteria.LogicalOperartors.Or);
            clients.Load(filter);

            foreach (ClientBO c in clients)
            {
                rel = new DataRelation();
                rel.ObjectReference = objectRef;
                rel.Name = c.Number + " - " + c.Actor.DisplayName;
                rel.Relations = new List<string>();

                // The three checks are independent. An actor who is both the client actor and the
                // responsible gets both labels, ActorObject and Responsible, in that order.
                if(c.ActorId == actor.Id)
                {
                    rel.Relations.Add(CoreStrings.ActorObject);
                }

                if(c.ResponsibleId == actor.Id)
                {
                    rel.Relations.Add(CoreStrings.Responsible);
                }

                if(c.RespondentId == actor.Id)
                {
                    rel.Relations.Add(CoreStrings.TxtAttentionOf.CapitalizeFirstLetter());
                }

                // The relation points at the client record itself, not at its actor.
                rel.ObjectId = c.Id;
                rel.Ref = c;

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
