/*
 * Loads every conflict relation belonging to one conflict entity. It returns null instead of a
 * collection when the load reports any status other than NoError.
 */
using OBVATO.Core.Conflict.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;
using OBVATO.Utilities.Logging;

namespace OBVATO.Core.Conflict.BusinessTools
{
    public static class BTConflictRelation
    {

        public static ConflictRelationCollection GetRelationsFromEntityId(int entityId, Context context)
        {
            var collection = new ConflictRelationCollection(context);
            // A single criterion on the relation table's EntityId column selects the rows.
            var criteria = new Criterion(
                    ConflictEntities.Relation,
                    ConflictRelationAttributes.EntityId,
                    entityId
                );

            var status = collection.Load(criteria);
            if (status != Status.NoError)
            {
                return null;
            }
            return collection;
        }
    }
}
