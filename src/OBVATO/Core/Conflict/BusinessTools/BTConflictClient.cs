/*
 * Loads the conflict clients of one entity whose external ids are in the given list, returning
 * null when the load fails.
 */
using OBVATO.Core.Conflict.DataAccess;
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;

namespace OBVATO.Core.Conflict.BusinessTools
{
    public static class BTConflictClient
    {
        public static ConflictClientCollection GetClients(int entityId, int[] externalIds, Context context)
        {
            ConflictClientCollection _;

            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(ConflictEntities.Client, ConflictClientAttributes.EntityId, entityId));
            // The two conditions are joined with And, so an external id matches only within the
            // given entity.
            criteria.Add(new Criterion(ConflictEntities.Client, ConflictClientAttributes.ExternalId, externalIds, Criterion.Operators.In), Criteria.LogicalOperartors.And);

            if ((_ = new ConflictClientCollection(context)).Load(criteria) != Status.NoError)
                return null;
            else
                return _;

        }
    }
}
