using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class PublishedLoginCreator : Singleton<PublishedLoginCreator>, IBusinessObjectCreator<PublishedLogin>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public PublishedLogin Create(int id, Context context)
        {
            PublishedLogin item = new PublishedLogin(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public PublishedLogin Create(JCAttributeCollection attributes, Context context)
        {
            return new PublishedLogin(attributes, context);
        }
    }
}
