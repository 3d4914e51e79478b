/*
 * Makes AuthorizedMatterActor objects in two ways. One reads an object from storage by id. The
 * other wraps attributes that have already been read.
 */
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AuthorizedMatterActorCreator : Singleton<AuthorizedMatterActorCreator>, IBusinessObjectCreator<AuthorizedMatterActor>
    {
        /// <summary>
        /// The object read by id; null when it cannot be read.
        /// </summary>
        public AuthorizedMatterActor Create(int id, Context context)
        {
            AuthorizedMatterActor item = new AuthorizedMatterActor(id, context);
            // Load runs at once. Callers get either a loaded object or null, never a half-read
            // one.
            return item.Load() == Status.Success ? item : null;
        }

        public AuthorizedMatterActor Create(JCAttributeCollection attributes, Context context)
        {
            // No storage call is made here. The object is built straight from the given
            // attributes.
            return new AuthorizedMatterActor(attributes, context);
        }
    }
}
