/*
 * Holds ShareAccount rows read through DAShareAccount, with helpers that fill related data for
 * every account using few reads. LoadShareholders reads the corporate actors of all accounts in
 * one query, and AssignShareholders gives each account its actor from that result.
 * AssignShareTransactions spreads a given set of transactions over the accounts they credit or
 * debit. While the assign methods set references or fill sets, they pause or stop change tracking,
 * so the filling itself is not recorded as edits.
 */
using System;
using OBVATO.Core.Filter;
using System.Linq;
using System.Collections.Generic;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    public class ShareAccountCollection : BusinessObjectCollection<ShareAccount>
    {
        public ShareAccountCollection(Context context = null) : base(context)
        {
        }

        public ShareAccountCollection(BusinessObject parent, Enum parentIdAttribute, bool loaded, Context context = null)
            : base(parent, parentIdAttribute, loaded, context)
        {
        }

        /// <summary>
        /// Gives each account the transactions, among those given, that credit or debit it.
        /// </summary>
        public void AssignShareTransactions(IEnumerable<ShareTransaction> transactions)
        {
            // The input is copied to a list once, because it is filtered again for every account.
            List<ShareTransaction> list = transactions.ToList();
            foreach (ShareAccount account in this)
            {
                ShareTransactionCollection accountTransactions = new ShareTransactionCollection(Context);
                // Tracking is stopped while the set is filled, so the transactions are not
                // recorded as additions to it.
                accountTransactions.Tracker.Stop();
                // A transaction between two accounts of the collection lands in both sets: a debit
                // from account 2 credited to account 5 appears under 2 and under 5. A transaction
                // whose debit and credit are the same account is added only once.
                foreach (ShareTransaction transaction in list.Where(x => x.CreditAccountId == account.Id || x.DebitAccountId == account.Id))
                    accountTransactions.Add(transaction);
                // Marking the set as not needing a load keeps it from being read from storage over
                // the given transactions.
                accountTransactions.NeedsToBeLoaded = false;
                accountTransactions.Tracker.Start();
                account.AssignTransactions(accountTransactions);
            }
        }

        /// <summary>
        /// Reads at once the shareholders (corporate actors) of the accounts.
        /// </summary>
        public CorpoActorCollection LoadShareholders()
        {
            CorpoActorCollection shareholders = new CorpoActorCollection(Context);
            // An id of 0 means the account has no shareholder and is left out, and Distinct keeps
            // each actor once in the IN list. With no ids, no query is made and the empty
            // collection is returned.
            int[] ids = this.Select(x => x.CorpoActorId).Where(x => x != 0).Distinct().ToArray();
            if (ids.Length > 0)
                shareholders.Load(new Criterion(CorporateEntities.CorpoActor, StandardAttributes.Id, ids, Criterion.Operators.In));
            return shareholders;
        }

        /// <summary>
        /// Gives each account its shareholder among those read at once.
        /// </summary>
        public void AssignShareholders(IEnumerable<CorpoActor> shareholders)
        {
            // ToDictionary throws on a duplicate id, so each actor must appear once in the input,
            // as LoadShareholders gives them.
            Dictionary<int, CorpoActor> byId = shareholders.ToDictionary(x => x.Id);
            foreach (ShareAccount account in this)
            {
                CorpoActor shareholder;
                // An account whose actor is not in the given set keeps its current reference
                // untouched.
                if (byId.TryGetValue(account.CorpoActorId, out shareholder))
                {
                    // Tracking is paused around the assignment, so setting a reference from loaded
                    // data is not recorded as an edit of the account.
                    account.Tracker.Pause();
                    account.CorpoActorRef = shareholder;
                    account.Tracker.Resume();
                }
            }
        }

        protected override IBusinessObjectCreator<ShareAccount> InstanceCreator
        {
            get { return Singleton<ShareAccountCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(ShareAccount instance)
        {
            // Under a CorpoActor parent, each account points at that parent, so CorpoActorRef
            // needs no read of its own.
            if (Parent is CorpoActor)
                instance.CorpoActorRef = (CorpoActor)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAShareAccount(Context.Storage);
        }
    }
}
