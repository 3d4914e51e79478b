using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The search index entry of a user session (table indexed_data.user_session, same id): its
    /// user, the user's code, its login and last touch times and the application, which the session
    /// lists read and filter. The searched texts are the user code and the application name.
    /// </summary>
    public class IndexedUserSession : IndexedObject<UserSession>
    {
        private const int c_NumberOfPredeterminedColumns = 2;

        public IndexedUserSession(Context context = null)
            : this(0, context)
        {
        }

        public IndexedUserSession(int internalId, Context context = null)
            : base(internalId, c_NumberOfPredeterminedColumns, context)
        {
        }

        public IndexedUserSession(JCAttributeCollection attributes, Context context = null)
            : base(attributes, c_NumberOfPredeterminedColumns, context)
        {
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAIndexedUserSession(Context.Storage);
        }

        protected override IBusinessObjectCreator<UserSession> InstanceCreator
        {
            get { return Singleton<UserSessionCreator>.Instance; }
        }

        /// <summary>
        /// Brings the entry in line with the session and saves it; a deleted session removes its
        /// entry.
        /// </summary>
        public override void SyncFrom(UserSession session)
        {
            if (session.IsDeleted)
            {
                if (session.Id != 0 && !IsNew)
                    Delete();
                return;
            }

            Id = session.Id;
            UserId = session.UserId;
            UserCode = session.UserCode;
            LoginTime = session.LoginTime;
            LastTouch = session.LastTouch;
            AppName = session.AppName;

            AddToSearchParts(UserCode, true);
            AddToSearchParts(AppName, true);
            FinalizeSearchParts();
            Save();
        }

        #region Properties

        public int UserId
        {
            get { return Attributes[IndexedUserSessionAttributes.UserId].CastTo<int>(); }
            set { SetAttribute(IndexedUserSessionAttributes.UserId, value); }
        }

        public string UserCode
        {
            get { return Attributes[IndexedUserSessionAttributes.UserCode] as string; }
            set { SetAttribute(IndexedUserSessionAttributes.UserCode, value); }
        }

        public DateTime? LoginTime
        {
            get { return Attributes[IndexedUserSessionAttributes.LoginTime].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedUserSessionAttributes.LoginTime, value); }
        }

        public DateTime? LastTouch
        {
            get { return Attributes[IndexedUserSessionAttributes.LastTouch].CastTo<DateTime?>(); }
            set { SetNullableAttribute(IndexedUserSessionAttributes.LastTouch, value); }
        }

        public string AppName
        {
            get { return Attributes[IndexedUserSessionAttributes.AppName] as string; }
            set { SetAttribute(IndexedUserSessionAttributes.AppName, value); }
        }

        #endregion
    }
}
