using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class AccountantCreator : Singleton<AccountantCreator>, IBusinessObjectCreator<Accountant>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public Accountant Create(int id, Context context)
        {
            Accountant item = new Accountant(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public Accountant Create(JCAttributeCollection attributes, Context context)
        {
            return new Accountant(attributes, context);
        }
    }
}
