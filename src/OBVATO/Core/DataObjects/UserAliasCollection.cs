/*
 * Collection of UserAlias objects. Items are built by the shared UserAliasCreator and stored
 * through DAUserAlias on the context's storage, the same data access type UserAlias uses itself.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class UserAliasCollection : BusinessObjectCollection<UserAlias>
    {
        public UserAliasCollection(Context context = null) : base(context)
        {
        }

        public UserAliasCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<UserAlias> InstanceCreator
        {
            get { return Singleton<UserAliasCreator>.Instance; }
        }

        protected override void InitializeInstance(UserAlias instance)
        {
            // An alias created or read under a UserLogin parent gets that login's Id as
            // UserLoginId; under any other parent, or none, the value is left as it is.
            if (Parent is UserLogin)
                instance.UserLoginId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAUserAlias(Context.Storage);
        }
    }
}
