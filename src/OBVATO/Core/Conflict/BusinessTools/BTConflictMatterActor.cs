/*
 * Loads matter-actor link rows whose actor, matter and relation ids fall in the given arrays,
 * returning a collection tied to the caller's context, or null when loading does not report Ok.
 */
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Query;

namespace OBVATO.Core.Conflict.BusinessTools
{
    public static class BTConflictMatterActor
    {
        public static ConflictMatterActorCollection GetMatterActors(int[] actorIds, int[] matterIds, int[] relationIds, Context context)
        {
            ConflictMatterActorCollection mActors = new ConflictMatterActorCollection(context);

            // Each criterion puts one IN test on one column of the matter-actor table, so one
            // array sets the allowed values for actor, matter and relation ids.
            var criteria = new Criteria();
            criteria.Add(new Criterion(ConflictEntities.MatterActor, ConflictMatterActorAttributes.ActorId, actorIds, Criterion.Operators.IN));
            criteria.Add(new Criterion(ConflictEntities.MatterActor, ConflictMatterActorAttributes.MatterId, matterIds, Criterion.Operators.IN));
            criteria.Add(new Criterion(ConflictEntities.MatterActor, ConflictMatterActorAttributes.RelationId, relationIds, Criterion.Operators.IN));

            // Any status other than Ok gives null instead of the collection, so callers must check
            // for null before using the result.
            if (mActors.Load(criteria) != Status.Ok)
            {
                return null;
            }

            return mActors;
        }
    }
}
