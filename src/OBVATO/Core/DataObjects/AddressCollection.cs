using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The addresses of an actor, in their rank order.
    /// </summary>
    public class AddressCollection : RankableBusinessObjectCollection<Address>
    {
        public AddressCollection(Context context = null) : base(BusinessEntity.Address, context)
        {
            // Postal and international addresses share the data access of the address table.
            OverrideItemDataAccessInstance = true;
        }

        public AddressCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(BusinessEntity.Address, parent, parentIdAttribute, assignParentTracker, context)
        {
            // Postal and international addresses share the data access of the address table.
            OverrideItemDataAccessInstance = true;
        }

        protected override IBusinessObjectCreator<Address> InstanceCreator
        {
            get { return Singleton<AddressCreator>.Instance; }
        }

        /// <summary>
        /// An item read under an actor refers to that actor without reading it again.
        /// </summary>
        protected override void InitializeInstance(Address instance)
        {
            if (Parent is Actor)
                instance.Actor = (Actor)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAAddress(Context.Storage);
        }
    }
}
