/*
 * Builds ClassificationItemDependency objects either by reading one by id, giving null when Load
 * does not report Success, or directly from an attribute set. Only the typed creator interface is
 * served, and the dependency collection uses it.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClassificationItemDependencyCreator : Singleton<ClassificationItemDependencyCreator>, IBusinessObjectCreator<ClassificationItemDependency>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ClassificationItemDependency Create(int id, Context context)
        {
            ClassificationItemDependency item = new ClassificationItemDependency(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ClassificationItemDependency Create(JCAttributeCollection attributes, Context context)
        {
            return new ClassificationItemDependency(attributes, context);
        }
    }
}
