using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Applied details; under a transaction, the amounts it applies to others.
    /// </summary>
    public class AppliedDetailCollection : BusinessObjectCollection<AppliedDetail>
    {
        public AppliedDetailCollection(Context context = null) : base(context)
        {
        }

        public AppliedDetailCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        protected override IBusinessObjectCreator<AppliedDetail> InstanceCreator
        {
            get { return Singleton<AppliedDetailCreator>.Instance; }
        }

        /// <summary>
        /// A detail read under its source transaction refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(AppliedDetail instance)
        {
            if (Parent is SubLedgerTransaction)
                instance.SourceRef = (SubLedgerTransaction)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAAppliedDetail(Context.Storage);
        }

        /// <summary>
        /// The transactions the details are applied to, read in one query.
        /// </summary>
        public SubLedgerTransactionCollection LoadAppliedToRefs()
        {
            SubLedgerTransactionCollection transactions = new SubLedgerTransactionCollection(Context);
            int[] ids = this.Select(x => x.AppliedToId).Where(x => x != 0).Distinct().ToArray();
            if (ids.Any())
                transactions.Load(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, ids, Criterion.Operators.In));
            return transactions;
        }

        /// <summary>
        /// Points each detail at its transaction among those given, without reading it again.
        /// </summary>
        public void AssignAppliedToRefs(IEnumerable<SubLedgerTransaction> transactions)
        {
            Dictionary<int, SubLedgerTransaction> byId = transactions.GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            Tracker.Pause();
            foreach (AppliedDetail detail in this)
            {
                SubLedgerTransaction transaction;
                if (byId.TryGetValue(detail.AppliedToId, out transaction))
                    detail.AppliedToRef = transaction;
            }
            Tracker.Resume();
        }
    }
}
