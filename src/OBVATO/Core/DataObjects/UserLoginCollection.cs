/*
 * Collection of UserLogin objects. The base collection builds the items with the shared
 * UserLoginCreator and reads and writes them through a DAUserLogin bound to the context's storage.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class UserLoginCollection : BusinessObjectCollection<UserLogin>
    {
        public UserLoginCollection(Context context = null) : base(context)
        {
        }

        public UserLoginCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<UserLogin> InstanceCreator
        {
            get { return Singleton<UserLoginCreator>.Instance; }
        }

        /// <summary>
        /// No field is preset on the logins, whatever parent was passed to the constructor.
        /// </summary>
        protected override void InitializeInstance(UserLogin instance)
        {
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAUserLogin(Context.Storage);
        }
    }
}
