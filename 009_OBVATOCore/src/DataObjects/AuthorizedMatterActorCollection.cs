using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    public class AuthorizedMatterActorCollection : BusinessObjectCollection<AuthorizedMatterActor>
    {
        public AuthorizedMatterActorCollection(Context context = null) : base(context)
        {
        }

        public AuthorizedMatterActorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<AuthorizedMatterActor> InstanceCreator
        {
            get { return Singleton<AuthorizedMatterActorCreator>.Instance; }
        }

        /// <summary>
        /// An entry read under its matter belongs to it.
        /// </summary>
        protected override void InitializeInstance(AuthorizedMatterActor instance)
        {
            if (Parent is Matter)
                instance.MatterId = Parent.Id;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAAuthorizedMatterActor(Context.Storage);
        }
    }
}
