using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class PublishedFileCreator : Singleton<PublishedFileCreator>, IBusinessObjectCreator<PublishedFile>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public PublishedFile Create(int id, Context context)
        {
            PublishedFile item = new PublishedFile(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public PublishedFile Create(JCAttributeCollection attributes, Context context)
        {
            return new PublishedFile(attributes, context);
        }
    }
}
