/*
 * Wraps one outstanding ledger transaction as an editable row, exposing its date, description,
 * reference and the debit or credit of its first posting. Setters write straight through to the
 * underlying transaction and raise change notifications only when the value really changes. Debit
 * and credit exclude each other. Validation rejects transaction dates on or after the ledger
 * opening date. Read-only state depends on a permission check unless it is set explicitly.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using OBVATO.Utilities.StringResource;
using System;
using System.ComponentModel;
using System.Linq;

namespace OBVATO.Business.Model
{
    public class InTransitOpeningItemModel : BusinessObjectModel
    {
        private DateTime? m_OpeningDate;
        private bool? m_IsReadOnly;

        public InTransitOpeningItemModel(GLTransaction trans) : base(trans)
        {
        }

        /// <summary>
        /// The result is cached on the instance after the first read.
        /// </summary>
        public DateTime OpeningDate
        {
            get
            {
                if (m_OpeningDate == null)
                {
                    // The key is built from the SupplierOpeningModel type and the name
                    // "OpeningDate", so it is shared with any other code that uses the same key.
                    var key = JCCache.Instance.ComputeKey(typeof(SupplierOpeningModel), "OpeningDate", Context);
                    // Removing the entry first makes the factory below run again rather than
                    // return a previously cached date.
                    JCCache.Instance.Remove(key);
                    m_OpeningDate = JCCache.Instance.AddOrGetExisting(key, 30, () =>
                        {
                            var ledgerModule = LedgerModule.GetLedgerModule(Context);
                            if (ledgerModule != null && ledgerModule.GetConversionDate() != null)
                                return ledgerModule.GetConversionDate();

                            // Falls back to January 1 of the current year when there is no ledger
                            // module or no conversion date.
                            return new DateTime(DateTime.Now.Year, 1, 1);
                        });
                }
                return m_OpeningDate.Value;
            }
        }

        /// <summary>
        /// When nothing was assigned, the value is computed on first read: the row is read-only
        /// when the user lacks the permission checked here, whether the row is new or not. An
        /// assigned value, such as true from the parent model, bypasses that check.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                if (m_IsReadOnly == null)
                {
                    if (IsNew)
                        m_IsReadOnly = false;
                    m_IsReadOnly = m_IsReadOnly.GetValueOrDefault() || !PermissionManager.Instance.HasAccess(-1301, 2, Context);
                }
                return m_IsReadOnly.GetValueOrDefault();
            }
            set
            {
                m_IsReadOnly = value;
            }
        }
        #region Public Properties

        public DateTime Max { get; set; }
        public DateTime? TransDate
        {
            get
            {
                return TransitTransaction.TransDate;
            }
            set
            {
                if (TransitTransaction.TransDate != value)
                {
                    TransitTransaction.TransDate = value;
                    NotifyPropertyChanged("TransDate");
                }
            }
        }

        public string Description
        {
            get
            {
                return TransitTransaction.Description;
            }
            set
            {
                if (TransitTransaction.Description != value)
                {
                    TransitTransaction.Description = value;
                    NotifyPropertyChanged("Description");
                }
            }
        }
        public string Reference
        {
            get
            {
                return TransitTransaction.Reference;
            }
            set
            {
                if (TransitTransaction.Reference != value)
                {
                    TransitTransaction.Reference = value;
                    NotifyPropertyChanged("Reference");
                }
            }
        }
        /// <summary>
        /// Setting a non-zero debit zeroes the credit; for example, Credit 50 followed by setting
        /// Debit to 20 leaves Credit at 0. Both properties are notified so a bound view refreshes
        /// both columns.
        /// </summary>
        public decimal AmountDebit
        {
            get
            {
                return TransitPosting.Debit;
            }
            set
            {
                if (TransitPosting.Debit != value)
                {
                    TransitPosting.Debit = value;
                    if (TransitPosting.Debit.AmountIsNotZero())
                        TransitPosting.Credit = 0;
                    NotifyPropertyChanged("AmountDebit");
                    NotifyPropertyChanged("AmountCredit");
                }
            }
        }
        /// <summary>
        /// Symmetric to AmountDebit: a non-zero credit clears the debit. A zero credit leaves the
        /// debit unchanged.
        /// </summary>
        public decimal AmountCredit
        {
            get
            {
                return TransitPosting.Credit;
            }
            set
            {
                if (TransitPosting.Credit != value)
                {
                    TransitPosting.Credit = value;
                    if (TransitPosting.Credit.AmountIsNotZero())
                        TransitPosting.Debit = 0;
                    NotifyPropertyChanged("AmountCredit");
                    NotifyPropertyChanged("AmountDebit");
                }
            }
        }

        #endregion public Properties

        protected override void AttachData()
        {
            base.AttachData();
        }
        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
        }

        protected override void DetachData()
        {
            base.DetachData();
        }
        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            // Only dates strictly before OpeningDate pass. A null TransDate compares as false, so
            // it raises no error here.
            ValidationManager.Register("TransDate", (result) =>
            {
                if (TransDate >= OpeningDate)
                    result.ErrorMessage = ModelStrings.ErrBeforeLedgerStartupDate;
            });
        }

        /// <summary>
        /// Reads the transaction's first posting; First throws when the transaction has no
        /// postings.
        /// </summary>
        internal GLPosting TransitPosting
        {
            get
            {
                return TransitTransaction.Postings.First();
            }
        }

        GLTransaction m_TransitTransaction;
        /// <summary>
        /// Cast once from Data and cached; it is null when Data is not a GLTransaction, in which
        /// case every property above would fail.
        /// </summary>
        internal GLTransaction TransitTransaction
        {
            get
            {
                if (m_TransitTransaction == null)
                {
                    m_TransitTransaction = Data as GLTransaction;
                }
                return m_TransitTransaction;
            }
        }
    }
}
