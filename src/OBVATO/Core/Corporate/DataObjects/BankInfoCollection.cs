/*
 * Holds the bank infos of a parent object, read and written through DABankInfo on the context's
 * storage. Each item is built by the shared BankInfoCreator instance and, when read under a
 * CorporationInfo parent, gets that parent as its Corporation.
 */
using System;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class BankInfoCollection : BusinessObjectCollection<BankInfo>
    {
        public BankInfoCollection(Context context = null) : base(context)
        {
        }

        public BankInfoCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<BankInfo> InstanceCreator
        {
            get { return Singleton<BankInfoCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(BankInfo instance)
        {
            // Any other parent, or none, leaves Corporation untouched.
            if (Parent is CorporationInfo)
                instance.Corporation = (CorporationInfo)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            // Each call gives a new data access object on the context's current storage.
            return new DABankInfo(Context.Storage);
        }
    }
}
