using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The contacts of an actor (their ContactOf), in their rank order.
    /// </summary>
    public class ContactCollection : RankableBusinessObjectCollection<Contact>
    {
        public ContactCollection(Context context = null) : base(BusinessEntity.Contact, context)
        {
        }

        public ContactCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(BusinessEntity.Contact, parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Contact> InstanceCreator
        {
            get { return Singleton<ContactCreator>.Instance; }
        }

        /// <summary>
        /// An item read under an actor refers to that actor without reading it again.
        /// </summary>
        protected override void InitializeInstance(Contact instance)
        {
            if (Parent is Actor)
                instance.ContactOf = (Actor)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAContact(Context.Storage);
        }
    }
}
