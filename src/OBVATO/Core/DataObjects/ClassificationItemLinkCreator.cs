using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ClassificationItemLinkCreator : Singleton<ClassificationItemLinkCreator>, IBusinessObjectCreator<ClassificationItemLink>
    {
        /// <summary>
        /// The classification link read by id; null when it cannot be read. An id of 0 gives a new,
        /// unsaved link (the migrations create their links so).
        /// </summary>
        public ClassificationItemLink Create(int id, Context context)
        {
            ClassificationItemLink link = new ClassificationItemLink(id, context);
            return id == 0 || link.Load() == Status.Success ? link : null;
        }

        public ClassificationItemLink Create(JCAttributeCollection attributes, Context context)
        {
            return new ClassificationItemLink(attributes, context);
        }
    }
}
