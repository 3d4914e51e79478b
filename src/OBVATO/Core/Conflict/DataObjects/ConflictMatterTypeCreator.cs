/*
 * Makes ConflictMatterType instances. By id it builds the object and loads it from storage; from
 * attributes it only wraps them. ConflictMatterTypeCollection uses the shared instance.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Conflict.DataObjects
{
    public class ConflictMatterTypeCreator : Singleton<ConflictMatterTypeCreator>, IBusinessObjectCreator<ConflictMatterType>
    {
        /// <summary>
        /// The ConflictMatterType read by id; null when it cannot be read.
        /// </summary>
        public ConflictMatterType Create(int id, Context context)
        {
            ConflictMatterType item = new ConflictMatterType(id, context);
            // Only Status.Success returns the object; every other status gives null.
            return item.Load() == Status.Success ? item : null;
        }

        public ConflictMatterType Create(JCAttributeCollection attributes, Context context)
        {
            return new ConflictMatterType(attributes, context);
        }
    }
}
