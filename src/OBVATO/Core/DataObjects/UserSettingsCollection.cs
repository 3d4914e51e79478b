/*
 * Collection of UserSettings objects made by the shared UserSettingsCreator and stored through
 * DAUserSettings on the context's storage. When the parent is a UserLogin, each item is linked to
 * that login.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class UserSettingsCollection : BusinessObjectCollection<UserSettings>
    {
        public UserSettingsCollection(Context context = null) : base(context)
        {
        }

        public UserSettingsCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<UserSettings> InstanceCreator
        {
            get { return Singleton<UserSettingsCreator>.Instance; }
        }

        /// <summary>
        /// A setting read under a login belongs to it.
        /// </summary>
        protected override void InitializeInstance(UserSettings instance)
        {
            // The login's Id is written into UserId; under any other parent, or with none, UserId
            // is left untouched.
            if (Parent is UserLogin)
                instance.UserId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // A new data access object on the current Context.Storage is returned on every call.
            return new DAUserSettings(Context.Storage);
        }
    }
}
