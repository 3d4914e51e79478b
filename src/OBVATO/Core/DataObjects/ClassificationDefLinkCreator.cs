/*
 * Builds ClassificationDefLink objects either by reading one by id, giving null when Load does not
 * report Success, or directly from an attribute set in hand. Only the typed creator interface is
 * served.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClassificationDefLinkCreator : Singleton<ClassificationDefLinkCreator>, IBusinessObjectCreator<ClassificationDefLink>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public ClassificationDefLink Create(int id, Context context)
        {
            ClassificationDefLink item = new ClassificationDefLink(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public ClassificationDefLink Create(JCAttributeCollection attributes, Context context)
        {
            return new ClassificationDefLink(attributes, context);
        }
    }
}
