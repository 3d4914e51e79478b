using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class KeywordCreator : Singleton<KeywordCreator>, IBusinessObjectCreator<Keyword>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Keyword Create(int id, Context context)
        {
            Keyword item = new Keyword(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Keyword Create(JCAttributeCollection attributes, Context context)
        {
            return new Keyword(attributes, context);
        }
    }
}
