/*
 * Makes ConflictRelation instances for ConflictRelationCollection. By id it constructs the object
 * and loads it from storage; from an attribute collection it only wraps the values, without
 * reading storage.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictRelationCreator : Singleton<ConflictRelationCreator>, IBusinessObjectCreator<ConflictRelation>
    {
        /// <summary>
        /// The ConflictRelation read by id; null when it cannot be read.
        /// </summary>
        public ConflictRelation Create(int id, Context context)
        {
            ConflictRelation item = new ConflictRelation(id, context);
            // Only Status.Success counts; any other load status yields null.
            return item.Load() == Status.Success ? item : null;
        }

        public ConflictRelation Create(JCAttributeCollection attributes, Context context)
        {
            return new ConflictRelation(attributes, context);
        }
    }
}
