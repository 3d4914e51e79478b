/*
 * Models a bank deposit in the general ledger: the user picks a bank account and a date, and the
 * model loads the payments that can be deposited and lets the user tick them. Payments are loaded
 * lazily and cached. Changing the bank clears the cache and rewrites the note. Changing the date
 * reloads the payments and keeps unticked items unticked. Payments tied to matters the context may
 * not use are dropped, and their count goes into a warning. Save builds a new deposit transaction
 * from the ticked payments only and stores its id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Utilities;
using OBVATO.Business.Model.Component;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;

namespace OBVATO.Business.Model
{
    public class GLDepositModel : BusinessObjectModel
    {
        #region internals
        /// <summary>
        /// Cache of depositable payments; null means the next read of Payments reloads them for the
        /// current bank and date.
        /// </summary>
        private GLDepotCheckCollectionModel m_Payments = null;
        private string m_RestrictedWarning = null;

        /// <summary>
        /// Id of the chosen bank account; zero means none is chosen, so SelectedBankRef stays null.
        /// </summary>
        private int m_SelectedBank;
        private GLAccount m_SelectedBankRef = null;
        private Dictionary<int, string> m_Banks;
        private string m_Note = null;


        private int m_CreatedTransactionId;
        #endregion

        /// <summary>
        /// For a new transaction, the bureau's Bank system account becomes the default.
        /// SelectedBankRef is set first, but the SelectedBank setter then clears it, so the account
        /// is loaded again lazily from the id.
        /// </summary>
        public GLDepositModel(GLTransaction transact)
            : base(transact)
        {
            if (transact.IsNew && SelectedBankRef == null)
            {
                InfoBureau bureau = transact.Context.GetCurrentInfoBureau();
                if (bureau != null)
                {
                    InfoBureauModel bureauModel = new InfoBureauModel(bureau);
                    SystemAccount bank = bureauModel.AssetSystemAccounts.FirstOrDefault(x => x.SystemId == OBVATO.Classes.LedgerSystemAccountIds.Bank);
                    if (bank != null && bank.AccountRef != null)
                    {
                        SelectedBankRef = bank.AccountRef;
                        SelectedBank = bank.AccountId.Value;
                    }
                }

            }
        }

        #region Members

        public DateTime? Date
        {
            get
            {
                return Transaction.TransDate;
            }

            set
            {
                if (Transaction.TransDate != value)
                {
                    Transaction.TransDate = value;

                    // Reloading happens only if payments were already loaded; otherwise the next
                    // read of Payments will use the new date anyway.
                    if (m_Payments != null)
                    {
                        // On sauvegarde les éléments qui avaient été sélectionnés
                        //
                        IEnumerable<int> subLedIds = from i in m_Payments
                                                   where !i.IsChecked
                                                   select i.GetPayment().Id;

                        // On recharge les payments car la date en a changée
                        //
                        Payments = null;

                        // On reselectionne les éléments resté disponible
                        //
                        foreach (GLDepotCheckCollectionItemModel itemModel in Payments)
                        {
                            // The ids come from the old collection, so a payment the user unticked
                            // stays unticked after the reload. Payments that are no longer
                            // available are simply gone, and new ones keep their default state.
                            if (subLedIds.Contains(itemModel.GetPayment().Id))
                                itemModel.IsChecked = false;
                        }
                    }

                    NotifyPropertyChanged("Date");
                }
            }
        }

        public GLDepotCheckCollectionModel Payments
        {
            get
            {
                if (m_Payments == null)
                {
                    // Loading tout les paiements disponible pour le depot
                    SubLedgerTransactionCollection subLedCltn = null;
                    // A trust account loads deposits for the chosen bank and the date; any other
                    // account loads checks by date only, whatever the bank.
                    if (IsTrust)
                    {
                        subLedCltn = BTSubLedgerTransaction.LoadAvailableDepositTrust(Context, SelectedBank, Date);
                    }
                    else
                    {
                        subLedCltn = BTSubLedgerTransaction.LoadAvailableDepositChecks(Context, Date);
                    }

                    // retrait des comptes restreints dans le tansfert de journal
                    //
                    RestrictedWarning = "";
                    // Matter id 0 is left out of the access check, so payments with no matter are
                    // never removed here.
                    if (subLedCltn.Any())
                    {
                        IEnumerable<int> allMatterIDs = (from x in subLedCltn
                                                         where x.MatterId != 0
                                                         select x.MatterId).Distinct();

                        if (allMatterIDs.Any())
                        {
                            int[] allAllowedMat = BTMatter.GetAllowedMatterFromIds(allMatterIDs.ToArray(), Context, false, true);

                            // Example: the matters are {5, 7, 9} and the allowed ones are {5, 9},
                            // so 7 is denied. Every payment on matter 7 is removed, and the
                            // warning counts those payments, not the matters.
                            List<int> allDenied = allMatterIDs.Except(allAllowedMat).ToList();

                            if (allDenied.Any())
                            {
                                HashSet<int> restrictedHash = new HashSet<int>(allDenied);

                                subLedCltn.Tracker.Stop();
                                List<SubLedgerTransaction> removed = (from x in subLedCltn
                                                                      where restrictedHash.Contains(x.MatterId)
                                                                      select x).ToList();
                                subLedCltn.Tracker.Stop();
                                foreach (SubLedgerTransaction each in removed)
                                {
                                    subLedCltn.Remove(each);
                                }
                                subLedCltn.Tracker.Start();

                                // The singular message is used only when exactly one payment was
                                // removed.
                                RestrictedWarning = (removed.Count == 1) ? string.Format(ModelStrings.WarningDepositRestrictedSingular, removed.Count) : string.Format(ModelStrings.WarningDepositRestricted, removed.Count);
                            }
                        }
                    }

                    // Option pour payment manuel
                    m_Payments = new GLDepotCheckCollectionModel(subLedCltn);

                    // Any change to an item, such as ticking it, marks the underlying data dirty.
                    m_Payments.CollectionItemModified += new CollectionItemModifiedEventHandler(m_Payments_CollectionItemModified);
                }
                return m_Payments;
            }

            // Setting null is how the other members force a reload; the IsDirty notice is sent
            // because IsDirty reads Payments.Count.
            internal set
            {
                m_Payments = value;
                NotifyPropertyChanged("Payments");
                NotifyPropertyChanged("IsDirty");
            }
        }

        public string RestrictedWarning
        {
            get
            {
                // Reading Payments first makes sure the load has run and set the warning, so
                // callers get a current value even if they read this before Payments.
                return (Payments != null) ? m_RestrictedWarning : "";
            }
            set
            {
                m_RestrictedWarning = value;
                // aucune notification necessaire pour l'instant 
            }
        }

        private void m_Payments_CollectionItemModified(object sender, CollectionItemModifiedEventArgs e)
        {
            Data.Tracker.IsDirty = true;
        }




        public bool CanEdit { get { return IsNew; } }

        public override bool IsDirty
        {
            get
            {
                // This reads Payments, which can trigger a database load. The model counts as
                // dirty as soon as any depositable payment exists, ticked or not.
                return base.IsDirty || (Payments.Count > 0);
            }
        }

        public int SelectedBank
        {
            get
            {
                return m_SelectedBank;
            }

            set
            {
                // A real change clears the cached account and the payments and rewrites the note.
                // Setting the same id again does nothing.
                if (m_SelectedBank != value)
                {
                    m_SelectedBank = value;
                    NotifyPropertyChanged("SelectedBank");
                    SelectedBankRef = null; // force le reload la prochaine fois

                    Payments = null; // force reload
                    UpdateDescription();
                }
            }
        }

        public GLAccount SelectedBankRef
        {
            get
            {
                // Built lazily from the id; with no bank chosen (id 0 or below) this stays null.
                if (m_SelectedBankRef == null && SelectedBank > 0) m_SelectedBankRef = Singleton<GLAccountCreator>.Instance.Create(SelectedBank, Context);
                return m_SelectedBankRef;
            }

            internal set
            {
                if (m_SelectedBankRef != value)
                {
                    m_SelectedBankRef = value;
                    NotifyPropertyChanged("SelectedBankRef");
                }
            }
        }

        public bool IsTrust
        {
            get
            {
                // IsTrust decides which loader Payments uses. When no account is resolved, it is
                // false and the check loader is used.
                return SelectedBankRef != null && SelectedBankRef.Category == GLAccountCategory.Trust;
            }
        }

        public Dictionary<int, string> Banks
        {
            get
            {
                // On first read, this merges the bank accounts and the trust accounts. It also
                // selects the entry that comes first by name, which replaces the bank set in the
                // constructor and clears the payments. Add throws if a trust id is already a bank
                // key.
                if (m_Banks == null)
                {
                    m_Banks = BTGL.GetBanks(Context, false);
                    foreach (KeyValuePair<int, string> each in BTGL.GetTrustAccounts(Context, 0))
                    {
                        m_Banks.Add(each.Key, each.Value);
                    }
                    if (m_Banks.Any()) SelectedBank = m_Banks.OrderBy(x => x.Value).Select(x => x.Key).First();
                }
                return m_Banks;
            }

            set
            {
                if (m_Banks != value)
                {
                    m_Banks = value;
                }
            }
        }

        public string Note
        {
            get
            {
                return m_Note;
            }
            set
            {
                if (m_Note != value)
                {
                    m_Note = value;
                    NotifyPropertyChanged("Note");
                }
            }
        }

        public decimal TotalCash
        {
            get
            {
                // Each total reads Payments, so it loads the payments if needed; the sums are
                // computed by the collection model.
                return Payments.GetCashAmount();
            }
        }
        public decimal TotalCheck
        {
            get
            {
                return Payments.GetCheckAmount();
            }
        }
        public decimal TotalDeposit
        {
            get
            {
                return Payments.GetTotalAmount();
            }
        }

        /// <summary>
        /// Set by Save to the id of the created transaction; it stays 0 until a save succeeds.
        /// </summary>
        public int CreatedTransactionId
        {
            get
            {
                return m_CreatedTransactionId;
            }
            set
            {
                if (m_CreatedTransactionId != value)
                {
                    m_CreatedTransactionId = value;
                    NotifyPropertyChanged("CreatedTransactionId");
                }
            }
        }
        #endregion

        #region Attach/Detach
        protected override void AttachData()
        {
            base.AttachData();
            // A null property name signals that every property may have changed after the data is
            // attached.
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();
        }
        #endregion


        #region Validation

        protected override void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            base.FillErrorMsg(errors, errorLevel);
        }


        protected override void InitializeValidationManager()
        {
            // The checks run in order and only the first failure is reported. An empty date fails
            // first. Next, a date already covered by a reconciliation of the chosen bank fails.
            // Only then do the transaction's own date rules run.
            ValidationManager.Register("Date", (x) =>
                {
                    if (!Date.HasValue) x.ErrorMessage = ModelStrings.GLDepositEmptyDateError;
                    else if (BTGL.AccountLockedByConciliation(SelectedBank, Date.Value, Context)) x.ErrorMessage = ModelStrings.GLDepositAlreadyReconciledError;
                    else
                    {
                        Transaction.ValidateTransDate(x);
                    }
                }
            );

            ValidationManager.Register("Payments", ValidatePayments);
        }

        private void ValidatePayments(ValidationResult result)
        {
            // This counts every loaded payment, not only the ticked ones, so a deposit with
            // nothing ticked still passes this rule.
            if (Payments.Count == 0)
            {
                result.ErrorMessage = ModelStrings.GLDepositNoPaymentError;
            }

        }

        protected void UpdateDescription()
        {
            if (SelectedBankRef != null)
            {
                // The note is replaced with a fixed text built from the account's number and
                // folio, and any user text is lost. With no account resolved, the note is left as
                // it is.
                Note = string.Format(CoreStrings.TxtGLDescDeposit, BTGL.GetNoAndFolio(SelectedBankRef));
            }
        }


        public override bool IsValid()
        {
            bool ret = base.IsValid();
            return ret;
        }
        #endregion

        #region Save

        public override Status Save()
        {
            if (IsValid())
            {
                // Only ticked payments are passed; validation has already rejected an empty date,
                // so the default date is not expected here.
                GLTransaction trans = BTGL.CreateDeposit(Date.GetValueOrDefault(), SelectedBankRef, Note
                    , Payments.Where(x => x.IsChecked).Select(x => x.Payment));

                // A null result from CreateDeposit is reported as a failure, and
                // CreatedTransactionId is left unchanged.
                if (trans != null)
                {
                    CreatedTransactionId = trans.Id;
                    return Status.Ok;
                }
            }
            return Status.Failed;
        }

        #endregion

        /// <summary>
        /// Null if the attached data is not a GLTransaction; Date and the constructor rely on it
        /// being one.
        /// </summary>
        internal GLTransaction Transaction { get { return Data as GLTransaction; } }
    }
}
