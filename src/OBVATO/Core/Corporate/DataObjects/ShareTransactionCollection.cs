/*
 * Holds ShareTransaction rows read through DAShareTransaction, with load and assign pairs that
 * fill related objects for every transaction using one query each. LoadShareAccounts and
 * AssignShareAccounts cover the debit and credit accounts. LoadCertificatesIssued and
 * AssignCertificatesIssued cover the certificates the transactions issued. A caller runs a Load
 * method and passes its result to the matching Assign method, which only uses the objects given
 * and reads nothing. Tracking is paused while references are set, so loaded data is not taken as
 * edits. Items loaded under a CorporationInfo parent point at it directly.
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
    public class ShareTransactionCollection : BusinessObjectCollection<ShareTransaction>
    {
        public ShareTransactionCollection(Context context = null) : base(context)
        {
        }

        public ShareTransactionCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null)
            : base(parent, parentIdAttribute, assignParentTracker, context)
        {
        }

        /// <summary>
        /// Reads at once the debited and credited accounts of the transactions.
        /// </summary>
        public ShareAccountCollection LoadShareAccounts()
        {
            ShareAccountCollection accounts = new ShareAccountCollection(Context);
            // Each transaction gives both of its account ids, and 0 marks a missing side and is
            // dropped. For example, transactions with debit 3 and credit 8, and with debit 0 and
            // credit 3, give the ids 3 and 8. With no ids, no query is made.
            int[] ids = this.SelectMany(x => new[] { x.DebitAccountId, x.CreditAccountId }).Where(x => x != 0).Distinct().ToArray();
            if (ids.Length > 0)
                accounts.Load(new Criterion(CorporateEntities.ShareAccount, StandardAttributes.Id, ids, Criterion.Operators.In));
            return accounts;
        }

        /// <summary>
        /// Gives each transaction its accounts among those read at once, without reading them again.
        /// </summary>
        public void AssignShareAccounts(IEnumerable<ShareAccount> accounts)
        {
            // ToDictionary throws on a duplicate id, so each account must appear once in the
            // input, as LoadShareAccounts gives them.
            Dictionary<int, ShareAccount> byId = accounts.ToDictionary(x => x.Id);
            foreach (ShareTransaction transaction in this)
            {
                ShareAccount account;
                // One pause covers both sides. A side whose id has no match in the given accounts
                // keeps its existing reference.
                transaction.Tracker.Pause();
                if (byId.TryGetValue(transaction.DebitAccountId, out account))
                    transaction.DebitAccount = account;
                if (byId.TryGetValue(transaction.CreditAccountId, out account))
                    transaction.CreditAccount = account;
                transaction.Tracker.Resume();
            }
        }

        /// <summary>
        /// Reads at once the certificates that the transactions issued.
        /// </summary>
        public ShareCertificateCollection LoadCertificatesIssued()
        {
            ShareCertificateCollection certificates = new ShareCertificateCollection(Context);
            // Only saved transactions can be named by a certificate's IssuedFromId, so new ones
            // are left out. With none saved, no query is made and an empty collection is returned.
            int[] ids = this.Where(x => !x.IsNew).Select(x => x.Id).Distinct().ToArray();
            if (ids.Length > 0)
                certificates.Load(new Criterion(CorporateEntities.ShareCertificate, ShareCertificateAttributes.IssuedFromId, ids, Criterion.Operators.In));
            return certificates;
        }

        /// <summary>
        /// Gives each transaction the certificate it issued among those read at once.
        /// </summary>
        public void AssignCertificatesIssued(IEnumerable<ShareCertificate> certificates)
        {
            ILookup<int, ShareCertificate> byTransaction = certificates.ToLookup(x => x.IssuedFromId);
            foreach (ShareTransaction transaction in this)
            {
                // When several certificates came from one transaction, only the first in the given
                // order is used. A transaction with none is skipped and keeps what it had.
                ShareCertificate certificate = byTransaction[transaction.Id].FirstOrDefault();
                if (certificate == null)
                    continue;
                transaction.Tracker.Pause();
                transaction.CertificateIssued = certificate;
                // The dirty flag is cleared so that attaching a loaded certificate does not leave
                // the transaction needing a save. This clears the flag even if the transaction had
                // unsaved edits before the call.
                transaction.IsDirty = false;
                transaction.Tracker.Resume();
            }
        }

        protected override IBusinessObjectCreator<ShareTransaction> InstanceCreator
        {
            get { return Singleton<ShareTransactionCreator>.Instance; }
        }

        /// <summary>
        /// An item read under its parent refers to it without reading it again.
        /// </summary>
        protected override void InitializeInstance(ShareTransaction instance)
        {
            // Under a CorporationInfo parent, each transaction points at that parent, so
            // Corporation needs no read of its own.
            if (Parent is CorporationInfo)
                instance.Corporation = (CorporationInfo)Parent;
        }

        internal override DataAccessBase CreateDAInstance()
        {
            return new DAShareTransaction(Context.Storage);
        }
    }
}
