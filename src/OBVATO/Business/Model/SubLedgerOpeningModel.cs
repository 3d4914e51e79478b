using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    /// <summary>
    /// Screen model of the sub-ledger opening balances (ClientOpeningModel, SupplierOpeningModel):
    /// one row a matter, holding what the matter owed (or was owed) at the ledger start. The rows
    /// already saved are loaded; every other matter of the kind gets a new row at zero, dated the
    /// day before the ledger start. Only the rows given an amount are saved.
    /// </summary>
    public abstract class SubLedgerOpeningModel<TCollection> : JCBaseModel where TCollection : SubLedgerOpeningCollectionModel
    {
        private DateTime? m_OpeningDate;
        private TCollection m_Transactions;
        private bool m_IsDirty;

        protected SubLedgerOpeningModel(Context context)
        {
            Context = context;
        }

        public Context Context { get; private set; }

        /// <summary>
        /// The ledger start (its conversion date, else January 1 of this year), read again for
        /// each new model under the key the other opening models share.
        /// </summary>
        public DateTime OpeningDate
        {
            get
            {
                if (m_OpeningDate == null)
                {
                    var key = JCCache.Instance.ComputeKey(typeof(SupplierOpeningModel), "OpeningDate", Context);
                    JCCache.Instance.Remove(key);
                    m_OpeningDate = JCCache.Instance.AddOrGetExisting(key, 30, () =>
                    {
                        var ledgerModule = LedgerModule.GetLedgerModule(Context);
                        if (ledgerModule != null && ledgerModule.GetConversionDate() != null)
                            return ledgerModule.GetConversionDate();

                        return new DateTime(DateTime.Now.Year, 1, 1);
                    });
                }
                return m_OpeningDate.Value;
            }
        }

        public TCollection Transactions
        {
            get
            {
                if (m_Transactions == null)
                {
                    m_Transactions = CreateCollection(LoadTransactions());
                    m_Transactions.Changed += new EventHandler(m_Transactions_Changed);
                }
                return m_Transactions;
            }
            set
            {
                if (m_Transactions != value)
                {
                    if (m_Transactions != null)
                        m_Transactions.Changed -= new EventHandler(m_Transactions_Changed);
                    m_Transactions = value;
                    if (m_Transactions != null)
                        m_Transactions.Changed += new EventHandler(m_Transactions_Changed);
                    NotifyPropertyChanged("Transactions");
                    NotifyPropertyChanged("Total");
                }
            }
        }

        private void m_Transactions_Changed(object sender, EventArgs e)
        {
            IsDirty = true;
            NotifyPropertyChanged("Total");
        }

        /// <summary>
        /// The sum of the opening balances.
        /// </summary>
        public decimal Total
        {
            get { return Transactions.Total; }
        }

        public bool IsDirty
        {
            get { return m_IsDirty; }
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }

        public bool IsValid()
        {
            return Transactions.IsValid();
        }

        public string GetErrorMsg(int errorLevel = 0)
        {
            string msg = Transactions.GetCollectionErrorMsg(Transactions.Name, "      • ", errorLevel);
            return string.IsNullOrEmpty(msg) ? string.Empty : Environment.NewLine + "  • " + msg;
        }

        /// <summary>
        /// Saves the rows given an amount in one transaction; on success the rows are read again.
        /// </summary>
        public Status Save()
        {
            if (!IsValid())
                return Status.InvalidObject;

            Status result = Context.Storage.Transaction(() => Transactions.Save(), true);
            if (result == Status.Success)
            {
                Transactions = null;
                IsDirty = false;
            }
            return result;
        }

        public void Cancel()
        {
            Transactions = null;
            IsDirty = false;
        }

        /// <summary>
        /// The opening rows saved, then a new row at zero for each matter of the kind without one.
        /// </summary>
        protected SubLedgerTransactionCollection LoadOpeningTransactions(ICriteria savedRows, SubLedgerTransactionType type,
            Func<Matter, bool> isOfKind, Func<Matter, Intervenor> getActor, Func<SubLedgerTransaction> newTransaction)
        {
            var transactions = new SubLedgerTransactionCollection(Context);
            transactions.Load(savedRows);
            var mattersWithRow = new HashSet<int>(transactions.Select(x => x.MatterId));

            var matters = new MatterCollection(Context);
            matters.Load();
            foreach (Matter matter in matters.Where(x => !mattersWithRow.Contains(x.Id) && isOfKind(x)))
            {
                SubLedgerTransaction transaction = newTransaction();
                transaction.TransType = type;
                transaction.TransMode = SubLedgerTransactionMode.Later;
                transaction.TransDate = OpeningDate.AddDays(-1);
                transaction.MatterRef = matter;
                Intervenor actor = getActor(matter);
                transaction.ActorRef = actor != null ? actor.Actor : null;
                transaction.Description = CoreStrings.TransactionTypeOpeningBalance;
                transactions.Add(transaction);
            }
            // The rows just made count as unchanged: only those given an amount are saved.
            transactions.Tracker.Clear();
            return transactions;
        }

        protected abstract SubLedgerTransactionCollection LoadTransactions();

        protected abstract TCollection CreateCollection(SubLedgerTransactionCollection transactions);
    }
}
