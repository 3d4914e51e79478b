using System;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The distribution lines of invoices and provisions; under a transaction, its lines.
    /// </summary>
    public class SubLedgerDistributionCollection : BusinessObjectCollection<SubLedgerDistribution>
    {
        public SubLedgerDistributionCollection(Context context = null) : base(context)
        {
        }

        public SubLedgerDistributionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<SubLedgerDistribution> InstanceCreator
        {
            get { return Singleton<SubLedgerDistributionCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(SubLedgerDistribution instance)
        {
            if (Parent is SubLedgerTransaction)
                instance.TransactionRef = (SubLedgerTransaction)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DASubLedgerDistribution(Context.Storage);
        }
    }
}
