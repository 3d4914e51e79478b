using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The phone numbers of an actor, in their rank order.
    /// </summary>
    public class PhoneCollection : RankableBusinessObjectCollection<Phone>
    {
        public PhoneCollection(Context context = null) : base(BusinessEntity.Phone, context)
        {
        }

        public PhoneCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(BusinessEntity.Phone, parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Phone> InstanceCreator
        {
            get { return Singleton<PhoneCreator>.Instance; }
        }

        /// <summary>
        /// An item read under an actor refers to that actor without reading it again.
        /// </summary>
        protected override void InitializeInstance(Phone instance)
        {
            if (Parent is Actor)
                instance.Actor = (Actor)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAPhone(Context.Storage);
        }
    }
}
