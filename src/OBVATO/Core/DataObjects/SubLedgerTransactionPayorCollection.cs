using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The payors of sub-ledger transactions; under a transaction, its payors.
    /// </summary>
    public class SubLedgerTransactionPayorCollection : BusinessObjectCollection<SubLedgerTransactionPayor>
    {
        public SubLedgerTransactionPayorCollection(Context context = null) : base(context)
        {
        }

        public SubLedgerTransactionPayorCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<SubLedgerTransactionPayor> InstanceCreator
        {
            get { return Singleton<SubLedgerTransactionPayorCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(SubLedgerTransactionPayor instance)
        {
            if (Parent is SubLedgerTransaction)
                instance.TransactionRef = (SubLedgerTransaction)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DASubLedgerTransactionPayor(Context.Storage);
        }
    }
}
