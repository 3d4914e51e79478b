using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class ContactCreator : Singleton<ContactCreator>, IBusinessObjectCreator<Contact>
    {
        /// <summary>
        /// The contact read by id; null when it cannot be read.
        /// </summary>
        public Contact Create(int id, Context context)
        {
            Contact contact = new Contact(id, context);
            return contact.Load() == Status.Success ? contact : null;
        }

        public Contact Create(JCAttributeCollection attributes, Context context)
        {
            return new Contact(attributes, context);
        }
    }
}
