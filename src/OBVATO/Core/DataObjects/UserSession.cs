using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Utils;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A session of a login in a program (AppName) on a database: opened at LoginTime, kept alive
    /// by LastTouch until it is closed. Its token identifies it to the services.
    /// </summary>
    public class UserSession : BusinessObject
    {
        public UserSession(Context context = null) : base(context)
        {
        }

        public UserSession(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public UserSession(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAUserSession(Context.Storage);
        }

        /// <summary>
        /// The session lists of the administration read the search index: its entry follows each save and delete.
        /// </summary>
        public override Status DoSave()
        {
            Status saved = base.DoSave();
            if (saved == Status.Success && !IsDeleted)
                SyncIndex();
            return saved;
        }

        public override Status DoDelete()
        {
            Status status = base.DoDelete();
            if (status == Status.Success)
                SyncIndex();
            return status;
        }

        /// <summary>
        /// Brings the search index entry of the session in line with it (removes it once deleted).
        /// </summary>
        internal void SyncIndex()
        {
            new IndexSynchro<UserSession>(Context, Singleton<UserSessionCreator>.Instance, Singleton<IndexedUserSessionCreator>.Instance).Sync(this);
        }

        public override string ToString()
        {
            return UserCode + " (" + AppName + ")";
        }

        public int UserId
        {
            get { return Convert.ToInt32(Attributes[UserSessionAttributes.UserId]); }
            set { SetAttribute(UserSessionAttributes.UserId, value); }
        }

        public string UserCode
        {
            get { return Attributes[UserSessionAttributes.UserCode] as string; }
            set { SetAttribute(UserSessionAttributes.UserCode, value); }
        }

        public string Token
        {
            get { return Attributes[UserSessionAttributes.Token] as string; }
            set { SetAttribute(UserSessionAttributes.Token, value); }
        }

        public DateTime LoginTime
        {
            get { return Convert.ToDateTime(Attributes[UserSessionAttributes.LoginTime]); }
            set { SetAttribute(UserSessionAttributes.LoginTime, value); }
        }

        /// <summary>
        /// The last time the session showed it was alive.
        /// </summary>
        public DateTime LastTouch
        {
            get { return Convert.ToDateTime(Attributes[UserSessionAttributes.LastTouch]); }
            set { SetAttribute(UserSessionAttributes.LastTouch, value); }
        }

        public string AppName
        {
            get { return Attributes[UserSessionAttributes.AppName] as string; }
            set { SetAttribute(UserSessionAttributes.AppName, value); }
        }

        public string DbName
        {
            get { return Attributes[UserSessionAttributes.DbName] as string; }
            set { SetAttribute(UserSessionAttributes.DbName, value); }
        }

        public bool Closed
        {
            get { return Convert.ToBoolean(Attributes[UserSessionAttributes.Closed]); }
            set { SetAttribute(UserSessionAttributes.Closed, value); }
        }
    }
}
