using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClassificationItemLinkCreator : Singleton<ClassificationItemLinkCreator>, IBusinessObjectCreator<ClassificationItemLink>
    {
        /// <summary>
        /// The classification link read by id; null when it cannot be read.
        /// </summary>
        public ClassificationItemLink Create(int id, Context context)
        {
            ClassificationItemLink link = new ClassificationItemLink(id, context);
            return link.Load() == Status.Success ? link : null;
        }

        public ClassificationItemLink Create(JCAttributeCollection attributes, Context context)
        {
            return new ClassificationItemLink(attributes, context);
        }
    }
}
