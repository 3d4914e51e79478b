using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class EmailCreator : Singleton<EmailCreator>, IBusinessObjectCreator<Email>
    {
        /// <summary>
        /// The email read by id; null when it cannot be read.
        /// </summary>
        public Email Create(int id, Context context)
        {
            Email email = new Email(id, context);
            return email.Load() == Status.Success ? email : null;
        }

        public Email Create(JCAttributeCollection attributes, Context context)
        {
            return new Email(attributes, context);
        }
    }
}
