/*
 * Holds a bank reconciliation as typed properties over its stored attributes, with the account and
 * the postings read lazily on first access. Initialize sets up both lazy holders. Changing
 * AccountId drops the cached account so that the next Account read follows the new id. Postings
 * come from GLConciliationPostingCollectionCreator, which reads them at once unless this
 * reconciliation is new, and each posting is given this reconciliation as its ConciliationRef.
 */
using System;
using System.Linq;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// A bank reconciliation of an account for a period: the balance of the bank statement and the
    /// postings of the period, each checked once it is found on the statement. Closed once done.
    /// </summary>
    public class GLConciliation : BusinessObject
    {
        /// <summary>
        /// Filled through GLAccountCreator on first read, so Account is null when no account of
        /// that id can be read.
        /// </summary>
        private LazyBusinessObject<GLAccount> m_Account;
        private LazyBusinessObjectCollection<GLConciliationPostingCollection> m_Postings;

        public GLConciliation(Context context = null) : base(context)
        {
        }

        public GLConciliation(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public GLConciliation(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Account = new LazyBusinessObject<GLAccount>(Singleton<GLAccountCreator>.Instance, this, GLConciliationAttributes.AccountId, false, Context);
            // The postings are tied to this reconciliation by their ConciliationId column.
            m_Postings = CreateLazyDependency(Singleton<GLConciliationPostingCollectionCreator>.Instance, GLConciliationPostingAttributes.ConciliationId);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAGLConciliation(Context.Storage);
        }

        public int AccountId
        {
            // Convert.ToInt32 turns a null attribute into 0, so a reconciliation with no account
            // reads as 0.
            get { return Convert.ToInt32(Attributes[GLConciliationAttributes.AccountId]); }
            set
            {
                if (SetAttribute(GLConciliationAttributes.AccountId, value))
                {
                    // Drops the account read for the old id; without this, Account would keep
                    // returning the previous account.
                    m_Account.Reset();
                    NotifyPropertyChanged(nameof(Account));
                }
            }
        }

        public GLAccount Account
        {
            get { return m_Account.Value; }
            set { SetObjectProperty(nameof(Account), m_Account, value); }
        }

        public bool Closed
        {
            // A null attribute converts to false, so a new reconciliation reads as open.
            get { return Convert.ToBoolean(Attributes[GLConciliationAttributes.Closed]); }
            set { SetAttribute(GLConciliationAttributes.Closed, value); }
        }

        public DateTime? StartDate
        {
            // The as cast gives null when the date is unset or is not a DateTime.
            get { return Attributes[GLConciliationAttributes.StartDate] as DateTime?; }
            set { SetNullableAttribute(GLConciliationAttributes.StartDate, value); }
        }

        public DateTime? EndDate
        {
            get { return Attributes[GLConciliationAttributes.EndDate] as DateTime?; }
            set { SetNullableAttribute(GLConciliationAttributes.EndDate, value); }
        }

        /// <summary>
        /// The closing balance of the bank statement.
        /// </summary>
        public decimal StatementBalance
        {
            // A null balance converts to 0.
            get { return Convert.ToDecimal(Attributes[GLConciliationAttributes.StatementBalance]); }
            set { SetAttribute(GLConciliationAttributes.StatementBalance, value); }
        }

        public GLConciliationPostingCollection Postings
        {
            get { return m_Postings.Value; }
        }
    }
}
