using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AuthorizedActorCreator : Singleton<AuthorizedActorCreator>, IBusinessObjectCreator<AuthorizedActor>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public AuthorizedActor Create(int id, Context context)
        {
            AuthorizedActor item = new AuthorizedActor(id, context);
            return item.Load() == Status.Success ? item : null;
        }

        public AuthorizedActor Create(JCAttributeCollection attributes, Context context)
        {
            return new AuthorizedActor(attributes, context);
        }
    }
}
