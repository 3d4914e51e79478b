/*
 * Builds ClassificationItem objects, by reading one by id or from an attribute set in hand, and
 * serves both the typed and the untyped creator interfaces. The cached creator and the lazy
 * references of dependencies, links and client assets call it.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClassificationItemCreator : Singleton<ClassificationItemCreator>, IBusinessObjectCreator<ClassificationItem>, IBusinessObjectCreator
    {
        /// <summary>
        /// The classification item read by id; null when it cannot be read.
        /// </summary>
        public ClassificationItem Create(int id, Context context)
        {
            ClassificationItem item = new ClassificationItem(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ClassificationItem Create(JCAttributeCollection attributes, Context context)
        {
            return new ClassificationItem(attributes, context);
        }

        /// <summary>
        /// The untyped methods forward to the typed ones and return the item as a BusinessObject.
        /// </summary>
        BusinessObject IBusinessObjectCreator.Create(int id, Context context)
        {
            return Create(id, context);
        }

        BusinessObject IBusinessObjectCreator.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
