/*
 * Holds a set of Accountant objects, either free or read under a parent business object through
 * the given parent id attribute. Items are made by the shared AccountantCreator, and rows are
 * reached through a DAAccountant on the context's storage. Each item read under a CorporationInfo
 * parent is linked to that parent.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class AccountantCollection : BusinessObjectCollection<Accountant>
    {
        public AccountantCollection(Context context = null) : base(context)
        {
        }

        public AccountantCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<Accountant> InstanceCreator
        {
            get { return Singleton<AccountantCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(Accountant instance)
        {
            // Any other parent, or none, leaves the item's Corporation as it was read.
            if (Parent is CorporationInfo)
                instance.Corporation = (CorporationInfo)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAAccountant(Context.Storage);
        }
    }
}
