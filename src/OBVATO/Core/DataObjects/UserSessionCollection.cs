/*
 * Collection of UserSession objects created by the shared UserSessionCreator and stored through
 * DAUserSession. When the parent is a UserLogin, InitializeInstance links every item to that
 * login.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class UserSessionCollection : BusinessObjectCollection<UserSession>
    {
        public UserSessionCollection(Context context = null) : base(context)
        {
        }

        public UserSessionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<UserSession> InstanceCreator
        {
            get { return Singleton<UserSessionCreator>.Instance; }
        }

        /// <summary>
        /// A session read under a login belongs to it.
        /// </summary>
        protected override void InitializeInstance(UserSession instance)
        {
            // The login's Id goes into UserId; under any other parent, or with none, UserId keeps
            // whatever the session already holds.
            if (Parent is UserLogin)
                instance.UserId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call returns a new data access object on the current Context.Storage.
            return new DAUserSession(Context.Storage);
        }
    }
}
