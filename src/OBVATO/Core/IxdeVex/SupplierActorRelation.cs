/*
 * Lists the supplier records in which an actor is the supplier actor, the responsible or the
 * respondent. One relation is built for each loaded supplier, named "number - actor display name".
 * The role list gets one label for each field that equals the actor's id, so it can hold up to
 * three labels.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.IxdeVex
{
    public class SupplierActorRelation : IRelationFinder<Actor>, IRegister
    {
        public IEnumerable<DataRelation> FindRelations(Actor actor)
        {
            List<DataRelation> relations = new List<DataRelation>();
            string objectRef = CoreStrings.SupplierBOClassTypeName;

            SupplierBOCollection rows = new SupplierBOCollection(actor.Context);
            DataRelation rel;
            Criteria filter = new Criteria();
            // Same filter shape as the client finder: the first criterion is joined with And and
            // the other two with Or.
            filter.Add(new Criterion(MatterEntity.SupplierBO, SupplierBOAttributes.ActorId, actor.Id), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(MatterEntity.SupplierBO, SupplierBOAttributes.ResponsibleId, actor.Id), Criteria.LogicalOperartors.Or);
            filter.Add(new Criterion(MatterEntity.SupplierBO, SupplierBOAttributes.RespondantId, actor.Id), Criteria.LogicalOperartors.Or);
            rows.Load(filter);

            foreach (SupplierBO r in rows)
            {
                rel = new DataRelation();
                rel.ObjectReference = objectRef;
                rel.Name = r.Number + " - " + r.Actor.DisplayName;
                rel.Relations = new List<string>();

                // The checks are independent. An actor who is both the supplier actor and the
                // respondent gets both labels in that order.
                if(r.ActorId == actor.Id)
                {
                    rel.Relations.Add(CoreStrings.ActorObject);
                }

                if (r.ResponsibleId == actor.Id)
                {
                    rel.Relations.Add(CoreStrings.Responsible);
                }

                if (r.RespondentId == actor.Id)
                {
                    rel.Relations.Add(CoreStrings.TxtAttentionOf.CapitalizeFirstLetter());
                }

                // The relation points at the supplier record, not at its actor.
                rel.ObjectId = r.Id;
                rel.Ref = r;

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
