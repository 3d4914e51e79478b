using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Core.Corporate.DataObjects
{
    /// <summary>
    /// The shares of one category held by one shareholder (a corporate actor); an account without
    /// holder keeps the corporation's own shares of the category. A share transaction credits the
    /// shares to an account and debits them from another, so the balance is the credited less the
    /// debited quantities of its transactions.
    /// </summary>
    public class ShareAccount : BusinessObject
    {
        private LazyBusinessObject<ShareCategory> m_Category;
        private LazyBusinessObject<CorpoActor> m_CorpoActorRef;
        private ShareTransactionCollection m_Transactions;
        private ShareCertificateCollection m_Certificates;

        public ShareAccount(Context context = null) : base(context)
        {
        }

        public ShareAccount(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public ShareAccount(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Category = new LazyBusinessObject<ShareCategory>(Singleton<ShareCategoryCreator>.Instance, this, ShareAccountAttributes.ShareCategoryId, false, Context);
            m_CorpoActorRef = new LazyBusinessObject<CorpoActor>(Singleton<CorpoActorCreator>.Instance, this, ShareAccountAttributes.CorpoActorId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAShareAccount(Context.Storage);
        }

        public override string ToString()
        {
            return Category?.FullName ?? string.Empty;
        }

        /// <summary>
        /// The transactions read in bulk (ShareAccountCollection.AssignShareTransactions) stand for
        /// those the account would read itself.
        /// </summary>
        internal void AssignTransactions(ShareTransactionCollection transactions)
        {
            m_Transactions = transactions;
            NotifyPropertyChanged(nameof(Transactions));
            NotifyPropertyChanged(nameof(SharesBalance));
        }

        #region Properties

        public int CategoryId
        {
            get { return Convert.ToInt32(Attributes[ShareAccountAttributes.ShareCategoryId]); }
            set
            {
                if (SetAttribute(ShareAccountAttributes.ShareCategoryId, value))
                {
                    m_Category.Reset();
                    NotifyPropertyChanged(nameof(Category));
                }
            }
        }

        public ShareCategory Category
        {
            get { return m_Category.Value; }
            set { SetObjectProperty(nameof(Category), m_Category, value); }
        }

        /// <summary>
        /// The holder (0 for the corporation's own account).
        /// </summary>
        public int CorpoActorId
        {
            get { return Convert.ToInt32(Attributes[ShareAccountAttributes.CorpoActorId]); }
            set
            {
                if (SetAttribute(ShareAccountAttributes.CorpoActorId, value == 0 ? null : (object)value))
                {
                    m_CorpoActorRef.Reset();
                    NotifyPropertyChanged(nameof(CorpoActorRef));
                }
            }
        }

        public CorpoActor CorpoActorRef
        {
            get { return m_CorpoActorRef.Value; }
            set { SetObjectProperty(nameof(CorpoActorRef), m_CorpoActorRef, value); }
        }

        /// <summary>
        /// The holder of the account before the corporate actors (schema 1.17).
        /// </summary>
        [Obsolete("Use CorpoActorId instead.")]
        public int ShareholderId
        {
            get { return Convert.ToInt32(Attributes[ShareAccountAttributes.ShareholderId]); }
            set { SetAttribute(ShareAccountAttributes.ShareholderId, value); }
        }

        /// <summary>
        /// The transactions that credit or debit the account.
        /// </summary>
        public ShareTransactionCollection Transactions
        {
            get
            {
                if (m_Transactions == null)
                {
                    m_Transactions = new ShareTransactionCollection(Context);
                    if (!IsNew)
                    {
                        Criteria criteria = new Criteria();
                        criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.CreditAccountId, Id));
                        criteria.Add(new Criterion(CorporateEntities.ShareTransaction, ShareTransactionAttributes.DebitAccountId, Id), Criteria.LogicalOperartors.Or);
                        m_Transactions.Load(criteria);
                    }
                }
                return m_Transactions;
            }
        }

        /// <summary>
        /// The certificates issued to the account (by the transactions that credit it).
        /// </summary>
        public ShareCertificateCollection Certificates
        {
            get
            {
                if (m_Certificates == null)
                {
                    m_Certificates = new ShareCertificateCollection(Context);
                    int[] ids = Transactions.Where(x => x.CreditAccountId == Id && !x.IsNew).Select(x => x.Id).ToArray();
                    if (ids.Length > 0)
                        m_Certificates.Load(new Criterion(CorporateEntities.ShareCertificate, ShareCertificateAttributes.IssuedFromId, ids, Criterion.Operators.In));
                }
                return m_Certificates;
            }
        }

        /// <summary>
        /// The shares in the account: credited less debited quantities. A transaction that debits
        /// and credits the same account (a certificate re-issued, cancelled or merged) moves no shares.
        /// </summary>
        public decimal SharesBalance
        {
            get
            {
                decimal balance = 0;
                foreach (ShareTransaction transaction in Transactions)
                {
                    if (transaction.CreditAccountId == transaction.DebitAccountId)
                        continue;
                    if (transaction.CreditAccountId == Id)
                        balance += transaction.CreditedQuantity;
                    if (transaction.DebitAccountId == Id)
                        balance -= transaction.DebitedQuantity;
                }
                return balance;
            }
        }

        /// <summary>
        /// The votes that the shares of the account carry.
        /// </summary>
        public decimal NumberOfVotes
        {
            get { return Category != null && Category.CanVote ? SharesBalance * Category.VotePerShare : 0; }
        }

        #endregion
    }
}
