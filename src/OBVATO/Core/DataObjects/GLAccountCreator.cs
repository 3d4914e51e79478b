using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class GLAccountCreator : Singleton<GLAccountCreator>, IBusinessObjectCreator<GLAccount>
    {
        /// <summary>
        /// The account read by id; null when it cannot be read.
        /// </summary>
        public GLAccount Create(int id, Context context)
        {
            GLAccount item = new GLAccount(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public GLAccount Create(JCAttributeCollection attributes, Context context)
        {
            return new GLAccount(attributes, context);
        }
    }
}
