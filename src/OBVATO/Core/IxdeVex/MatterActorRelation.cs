/*
 * Lists the matters an actor is linked to, taken from the actor matter report rows for the actor's
 * id. Each row becomes one relation named by the matter description, and it points at the row's
 * matter.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.IxdeVex
{
    public class MatterActorRelation : IRelationFinder<Actor>, IRegister
    {
        public IEnumerable<DataRelation> FindRelations(Actor actor)
        {
            List<DataRelation> relations = new List<DataRelation>();
            string objectRef = CoreStrings.MatterClassTypeName;

            ActorMatterReport matters = new ActorMatterReport(actor.Context, null);
            matters.Load(new Criterion(null, ActorMatterReportAttributes.ActorId, actor.Id));
            DataRelation rel;

            foreach(ActorMatterReportItem m in matters)
            {
                rel = new DataRelation();
                rel.ObjectReference = objectRef;
                rel.Name = m.MatterDescription;
                rel.Relations = new List<string>();
                // The role comes directly from the report row's Relations value instead of a fixed
                // label as in the other finders.
                rel.Relations.Add(m.Relations);
                // ObjectId is the matter's id, not the report row's id.
                rel.ObjectId = m.MatterId;
                rel.Ref = m.Matter;
                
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
