/*
 * Finds an actor's activity assignments for the actor relation list. It loads the assignee rows
 * that match the actor's id and are not marked deleted. Each row becomes a DataRelation of
 * reminder type that points at the row. Register adds this finder to ActorRelationFinders.
 */
using System.Collections.Generic;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.IxdeVex
{
    public class ActorAssigneeRelation : IRelationFinder<Actor>, IRegister
    {
        public IEnumerable<DataRelation> FindRelations(Actor actor)
        {
            List<DataRelation> relations = new List<DataRelation>();
            string objectRef = CoreStrings.ActivityAssignees;

            ActivityAssigneeCollection rows = new ActivityAssigneeCollection(actor.Context);
            Criteria filter = new Criteria();
            // Both criteria are joined with And, so only rows for this actor that are not deleted
            // are selected.
            filter.Add(new Criterion(EventEntity.ActivityAssignee, ActivityAssigneeAttributes.ActorId, actor.Id), Criteria.LogicalOperartors.And);
            filter.Add(new Criterion(EventEntity.ActivityAssignee, TrackingAttributes.Deleted, false), Criteria.LogicalOperartors.And);
            rows.Load(filter);

            foreach (ActivityAssignee r in rows)
            {
                ActivityAssigneeCreator.Instance.Create(r.Id, actor.Context);
                if (r != null)
                {
                    // The name is "matter number - activity description", for example "M-12 -
                    // Hearing". It is empty when the activity or its matter is missing.
                    DataRelation rel = new DataRelation
                    {
                        Ref = r,
                        ObjectId = r.Id,
                        ClassId = r.ClassId,
                        ObjectReference = objectRef,
                        Name = r.Activity != null && r.Activity.Matter != null ? r.Activity.Matter.Number + " - " + r.Activity.Description : string.Empty,
                        Relations = new List<string> { CoreStrings.EventTypeReminder }
                    };
                    relations.Add(rel);
                }
            }

            return relations;
        }

        public void Register()
        {
            ActorRelationFinders.RegisterFinder(this);
        }
    }
}
