using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class PhoneCreator : Singleton<PhoneCreator>, IBusinessObjectCreator<Phone>
    {
        /// <summary>
        /// The phone read by id; null when it cannot be read.
        /// </summary>
        public Phone Create(int id, Context context)
        {
            Phone phone = new Phone(id, context);
            return phone.Load() == Status.Success ? phone : null;
        }

        public Phone Create(JCAttributeCollection attributes, Context context)
        {
            return new Phone(attributes, context);
        }
    }
}
