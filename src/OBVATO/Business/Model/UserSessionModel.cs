using OBVATO.Core.DataObjects;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// A session of a user (who, from which application and database, since when), as its preview
    /// shows it.
    /// </summary>
    public class UserSessionModel : BusinessObjectModel
    {
        public UserSessionModel(UserSession userSession)
            : base(userSession)
        {
        }

        public UserSession UserSession
        {
            get { return Data as UserSession; }
        }
    }
}
