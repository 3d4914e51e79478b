using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class KeywordLinkCreator : Singleton<KeywordLinkCreator>, IBusinessObjectCreator<KeywordLink>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public KeywordLink Create(int id, Context context)
        {
            KeywordLink item = new KeywordLink(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public KeywordLink Create(JCAttributeCollection attributes, Context context)
        {
            return new KeywordLink(attributes, context);
        }
    }
}
