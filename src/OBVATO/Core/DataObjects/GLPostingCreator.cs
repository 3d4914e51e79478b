using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class GLPostingCreator : Singleton<GLPostingCreator>, IBusinessObjectCreator<GLPosting>
    {
        /// <summary>
        /// The posting read by id; null when it cannot be read.
        /// </summary>
        public GLPosting Create(int id, Context context)
        {
            GLPosting item = new GLPosting(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public GLPosting Create(JCAttributeCollection attributes, Context context)
        {
            return new GLPosting(attributes, context);
        }
    }
}
