/*
 * Drives the screen that edits opening outstanding transactions for one bank or trust account.
 * Choosing a bank discards the loaded rows and the edit permission, and both are rebuilt lazily on
 * the next read. Editing is refused once the account has a completed conciliation. Save validates
 * the model and its rows, persists the rows inside a storage transaction, and then resets the
 * state so the next read reloads from storage. The string indexer and the Error and Warning
 * properties serve data-error lookups from the lazily created ValidationManager.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.Storage;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class InTransitOpeningModel : JCBaseModel, IValidationManager, IDataErrorInfo
    {
        private Dictionary<int, string> m_Banks;
        private int m_SelectedBank;
        private bool? m_AllowEdit;
        private DateTime? m_OpeningDate;
        private InTransitOpeningCollectionModel m_Transactions;
        private bool m_IsDirty;

        /// <summary>
        /// IsValidating is true only while IsValid runs, and it changes how the indexer answers.
        /// </summary>
        public bool IsValidating, ValidateErrors;

        public bool ValidateWarnings = true;
        private ValidationManager m_ValidationManager;

        /// <summary>
        /// Preselects the first key of Banks, if there is one, which also triggers the lazy bank
        /// lookup.
        /// </summary>
        public InTransitOpeningModel(Context context)
        {
            Context = context;
            if (Banks.Any())
                SelectedBank = Banks.Keys.First();
        }

        #region Public Properties
        public Dictionary<int, string> Banks
        {
            get
            {
                if (m_Banks == null)
                {
                    // Trust accounts are appended to the bank list; Dictionary.Add throws if a
                    // trust account id matches a bank id.
                    m_Banks = BTGL.GetBanks(Context, true);

                    foreach (var keyValue in BTGL.GetTrustAccounts(Context))
                    {
                        m_Banks.Add(keyValue.Key, keyValue.Value);
                    }
                }
                return m_Banks;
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
                // A new bank invalidates both the loaded rows and AllowEdit; setting Transactions
                // to null also unsubscribes its Changed handler.
                if (m_SelectedBank != value)
                {
                    m_SelectedBank = value;
                    Transactions = null;
                    m_AllowEdit = null;
                    NotifyPropertyChanged("AllowEdit");
                    NotifyPropertyChanged("SelectedBank");
                }
            }
        }
        public bool AllowEdit
        {
            get
            {
                if (m_AllowEdit == null)
                {
                    // Editing is allowed only for a positive bank id with no conciliation flagged
                    // as conciliated; a non-positive id is never editable.
                    if (SelectedBank > 0)
                    {
                        var conciliationsCol = new GLConciliationCollection(Context);
                        var criteria = new Criteria();
                        criteria.Add(CriteriaOperators.Equal(LedgerEntity.GL_CONCILIATION, GLConciliationAttributes.BankAccountBranchId, SelectedBank));
                        criteria.Add(CriteriaOperators.Equal(LedgerEntity.GL_CONCILIATION, GLConciliationAttributes.IsConciliated, true));

                        m_AllowEdit = conciliationsCol.QueryCount(criteria) == 0;
                    }
                    else
                    {
                        m_AllowEdit = false;
                    }
                }
                return m_AllowEdit.Value;
            }
            set
            {
                if (m_AllowEdit != value)
                {
                    m_AllowEdit = value;
                    NotifyPropertyChanged("AllowEdit");
                }
            }
        }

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
        public InTransitOpeningCollectionModel Transactions
        {
            get
            {
                if (m_Transactions == null)
                {
                    var postingCol = new GLPostingCollection(Context);
                    // Fake postings are included in the query, which keeps only postings flagged
                    // outstanding on the selected bank.
                    postingCol.IncludeFakePostings = true;
                    var crit = new Criteria();
                    crit.Add(CriteriaOperators.Equal(LedgerEntity.GL_POSTING, GLPostingAttributes.Outstanding, true));
                    crit.Add(CriteriaOperators.Equal(LedgerEntity.GL_POSTING, GLPostingAttributes.BankAccountBranchId, SelectedBank));
                    postingCol.Load(crit);
                    var trans = new GLTransactionCollection(Context);
                    // Only postings whose parent transaction has type 701 contribute their
                    // transactions.
                    foreach (var post in postingCol.Where(x => (int)x.TransactionRef.TransType == 701))
                    {
                        trans.Add(post.TransactionRef);
                    }
                    // The tracker is cleared after the loading adds, so those adds are not kept as
                    // changes in it.
                    trans.Tracker.Clear();
                    m_Transactions = new InTransitOpeningCollectionModel(trans);
                    // When editing is not allowed, every row is forced read-only, which bypasses
                    // the rows' own permission check.
                    if (!AllowEdit)
                    {
                        foreach (var item in m_Transactions)
                        {
                            item.IsReadOnly = true;
                        }
                    }
                    // Any change in the rows marks the model dirty through m_Transactions_Changed.
                    m_Transactions.Changed += new EventHandler(m_Transactions_Changed);
                }
                return m_Transactions;
            }

            set
            {
                if (m_Transactions != value)
                {
                    if (m_Transactions != null)
                    {
                        m_Transactions.Changed -= new EventHandler(m_Transactions_Changed);
                    }
                    m_Transactions = value;
                    if (m_Transactions != null)
                    {
                        m_Transactions.Changed += new EventHandler(m_Transactions_Changed);
                    }
                    NotifyPropertyChanged("Transactions");
                }
            }
        }

        void m_Transactions_Changed(object sender, EventArgs e)
        {
            IsDirty = true;
        }
        #endregion

        // Validate form before saving
        public virtual bool IsValid()
        {
            bool result = true;

            IsValidating = true;
            ValidateErrors = true;

            // Passes if Validate reports success or if no errors remain, so warnings alone do not
            // fail it.
            result = ValidationManager.Validate(true) || !ValidationManager.HasErrors;
            // Notifying every property with an error, and then Error, makes bound views query the
            // indexer again.
            foreach (var p in ValidationManager.GetErrorProperties())
            {
                NotifyPropertyChanged(p);
            }
            NotifyPropertyChanged("Error");

            // The rows are validated as well; any invalid row fails the whole model.
            if (!Transactions.IsValid()) result = false;

            IsValidating = false;

            return result;
        }


        /// <summary>
        /// Joins the non-empty messages, each on a new line after a bullet; for example, "A" and
        /// "B" give a newline, "  • A", a newline, then "  • B". Returns an empty string when there
        /// are none.
        /// </summary>
        public string GetErrorMsg(int errorLevel = 0)
        {
            string msg = string.Empty;

            var indentation = Environment.NewLine + "  • ";

            var errors = new List<string>();
            FillErrorMsg(errors, 0);

            var errorsToShow = errors.Where(x => !string.IsNullOrEmpty(x)).ToList();

            if (errorsToShow.Count > 0)
                msg += (indentation + string.Join(indentation, errorsToShow));

            return msg;
        }

        /// <summary>
        /// The context mode is switched to Transaction for validation and saving, and the original
        /// mode is restored afterward.
        /// </summary>
        public virtual Status Save()
        {
            Status result = Status.None;
            var originalMode = Context.Mode;
            Context.Mode = ContextMode.Transaction;
            if (IsValid())
            {
                result = Context.Storage.Transaction(() => DoSave(), true);
            }
            else
            {
                // An invalid model is never written and reports Status.Error.
                result = Status.Error;
            }
            Context.Mode = originalMode;
            // Status.None is treated as success here: rows and edit permission are cleared so they
            // reload, and the dirty flag is reset.
            if (result == Status.None)
            {
                Transactions = null;
                m_AllowEdit = null;
                IsDirty = false;
            }
            return result;
        }
        protected Status DoSave()
        {
            return Transactions.Save();
        }

        /// <summary>
        /// Discards unsaved row edits by dropping the collection; the next read reloads it from
        /// storage.
        /// </summary>
        public void Cancel()
        {
            Transactions = null;
            m_AllowEdit = null;
            IsDirty = false;
        }

        #region Public BusinessObjectModel Properties
        public Context Context { get; private set; }

        public virtual bool IsDirty
        {
            get
            {
                return m_IsDirty;
            }
            set
            {
                if (m_IsDirty != value)
                {
                    m_IsDirty = value;
                    NotifyPropertyChanged("IsDirty");
                }
            }
        }
        #endregion

        #region Private Helpers
        /// <summary>
        /// Adds the model's own messages for the level, then one combined message for the rows,
        /// which uses a deeper bullet indent.
        /// </summary>
        protected virtual void FillErrorMsg(List<string> errors, int errorLevel = 0)
        {
            errors.AddRange(this.ValidationManager.GetMessages(errorLevel));
            string format = "      • ";
            errors.Add(Transactions.GetCollectionErrorMsg(Transactions.Name, format, errorLevel));
        }
        #endregion

        #region IDataErrorInfo Members
        public string Error
        {
            // Level 0 messages are errors; Warning below uses level 1.
            get { return string.Join(Environment.NewLine, this.ValidationManager.GetMessages(0)); }
        }
        public string Warning
        {
            get { return string.Join(Environment.NewLine, this.ValidationManager.GetMessages(1)); }
        }
        #endregion
        public string this[string columnName]
        {
            get
            {
                // Returns null until the ValidationManager has been created. While IsValid runs,
                // or when ValidateErrors is false, it returns the stored message without
                // validating again; otherwise it validates the column live.
                if (m_ValidationManager != null)
                {
                    if (columnName == "Error")
                    {
                        return Error;
                    }
                    else if (!this.IsValidating && this.ValidateErrors)
                    {
                        if (!this.ValidationManager.Validate(columnName))
                        {
                            return this.ValidationManager.GetMessage(columnName);
                        }
                    }
                    else
                    {
                        return this.ValidationManager.GetMessage(columnName);
                    }
                }
                return null;
            }
        }
        #region IValidationManager Members
        public ValidationManager ValidationManager
        {
            get
            {
                // Created on first use; InitializeValidationManager runs once here so subclasses
                // can register their rules.
                if (m_ValidationManager == null)
                {
                    m_ValidationManager = new ValidationManager();
                    InitializeValidationManager();
                }
                return m_ValidationManager;
            }
        }

        protected virtual void InitializeValidationManager()
        {
        }
        #endregion
    }
}
