/*
 * Builds ConflictEntity objects in two ways: from an id, followed by a Load whose status decides
 * the result, or from a given attribute collection without any read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictEntityCreator : Singleton<ConflictEntityCreator>, IBusinessObjectCreator<ConflictEntity>
    {
        /// <summary>
        /// The ConflictEntity read by id; null when it cannot be read.
        /// </summary>
        public ConflictEntity Create(int id, Context context)
        {
            ConflictEntity item = new ConflictEntity(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ConflictEntity Create(JCAttributeCollection attributes, Context context)
        {
            // Returns the new object directly, never null.
            return new ConflictEntity(attributes, context);
        }
    }
}
