using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Creates the search index entries of the user sessions: read by id (the id of the session), or
    /// around attributes already read.
    /// </summary>
    public class IndexedUserSessionCreator : Singleton<IndexedUserSessionCreator>, IBusinessObjectCreator<IndexedObject<UserSession>>
    {
        /// <summary>
        /// The entry of that id; a new entry for an id of 0 or less; null when it cannot be read.
        /// </summary>
        public IndexedUserSession Create(int id, Context context)
        {
            IndexedUserSession result = new IndexedUserSession(id, context);
            if (id > 0 && result.Load() != Status.Success)
                return null;
            return result;
        }

        public IndexedUserSession Create(JCAttributeCollection attributes, Context context)
        {
            return new IndexedUserSession(attributes, context);
        }

        IndexedObject<UserSession> IBusinessObjectCreator<IndexedObject<UserSession>>.Create(int id, Context context)
        {
            return Create(id, context);
        }

        IndexedObject<UserSession> IBusinessObjectCreator<IndexedObject<UserSession>>.Create(JCAttributeCollection attributes, Context context)
        {
            return Create(attributes, context);
        }
    }
}
