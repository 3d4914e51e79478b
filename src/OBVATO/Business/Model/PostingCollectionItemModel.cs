/*
 * Edits one general-ledger posting as a row of a list: its account, description, debit and credit,
 * info bureau and TPS/TVQ exclusion flags. The posting is read from the base model's Data and kept
 * in Posting until DetachData clears it. The two exclusion flags are copied from the posting's tax
 * metadata when the row is built. Setting a flag creates that metadata on demand, and
 * SyncTaxMetaData later copies it to a given posting or removes it there. Setters raise change
 * notices for the display properties that derive from the changed value, such as account number
 * and bureau name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OBVATO.Core;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;


namespace OBVATO.Business.Model
{
    public class PostingCollectionItemModel : BusinessObjectModel
    {
        #region Fields

        /// <summary>
        /// Bureau id and identifiant pairs, filled on the first read of AvailableInfoBureaux and
        /// kept for the life of this row.
        /// </summary>
        private IEnumerable<KeyValuePair<int, string>> m_AvailableInfoBureaux;
        /// <summary>
        /// Local copies of the metadata flags, so the getters do not touch the posting.
        /// </summary>
        private bool m_ExcludeTPS;
        private bool m_ExcludeTVQ;
        private GLPosting m_Posting;

        #endregion

        #region Ctor

        public PostingCollectionItemModel(GLPosting posting)
            : base(posting)
        {
            // Reads the metadata without creating it, so a posting without metadata starts with
            // both flags false and nothing is added to it.
            var meta = GetTaxMetaData();
            if (meta != null)
            {
                ExcludeTPS = meta.ExcludeTPS;
                ExcludeTVQ = meta.ExcludeTVQ;
            }
        }

        #endregion

        #region Properties

        public string AccountNumber
        {
            get
            {
                var ac = Posting.AccountRef;
                // Returns an empty string while no account is linked.
                return ac != null ? Posting.AccountRef.Number : string.Empty;
            }
        }

        public int AccountId
        {
            get { return Posting.AccountId; }
            set
            {
                // Notices are raised only on a real change, and they cover every property whose
                // value comes from the account.
                if (!Posting.AccountId.Equals(value))
                {
                    Posting.AccountId = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("AccountNumber");
                    NotifyPropertyChanged("AccountDescription");
                    NotifyPropertyChanged("InfoBureauName");
                    NotifyPropertyChanged("CanHaveInfoBureau");
                }
            }
        }

        public string AccountDescription
        {
            get
            {
                // A non-empty edited description wins. Otherwise the account's name is used, and
                // with no account the result is empty.
                if (string.IsNullOrEmpty(Posting.EditedAccountDescription))
                {
                    if (Posting.AccountRef != null)
                    {
                        return Posting.AccountRef.Name.Value;
                    }
                }
                else
                {
                    return Posting.EditedAccountDescription;
                }
                return string.Empty;
            }
            set
            {
                if (Posting.EditedAccountDescription != value)
                {
                    Posting.EditedAccountDescription = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public decimal Debit
        {
            get { return Posting.Debit; }
            set
            {
                // A negative debit is moved to the credit side as a positive amount, and the debit
                // keeps its old value. For example, setting -50 sets Credit to 50. The other side
                // is never cleared here, and both notices fire even when nothing changed.
                if (value.AmountIsNegative())
                    Posting.Credit = -value;
                else
                    Posting.Debit = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("Credit");
            }
        }

        public decimal AsDebit
        {
            // Net amount on the debit side. For example, Debit 100 and Credit 30 give 70.
            get { return Debit - Credit; }
            set
            {
                // The opposite side is cleared, so zero clears both sides. The posting is written
                // directly, as the Debit and Credit setters take zero for the other side.
                if (value.AmountIsPositive())
                {
                    Posting.Credit = 0M;
                    Posting.Debit = value;
                }
                else
                {
                    Posting.Debit = 0M;
                    Posting.Credit = -value;
                }
                NotifyPropertyChanged();
            }
        }

        public decimal AsCredit
        {
            // Negated net amount. Setting 40 passes -40 to AsDebit, which leaves Debit 0 and
            // Credit 40.
            get { return -AsDebit; }
            set
            {
                AsDebit = -value;
            }
        }

        public decimal Credit
        {
            get { return Posting.Credit; }
            set
            {
                // Mirrors the Debit setter: a negative credit becomes a positive debit, and Credit
                // is left as it was.
                if (value.AmountIsNegative())
                    Posting.Debit = -value;
                else
                    Posting.Credit = value;
                NotifyPropertyChanged();
                NotifyPropertyChanged("Debit");
            }
        }

        public bool IsEmpty
        {
            // A row counts as empty when it has no account, whatever its amounts are.
            get { return Posting.AccountId == 0; }
        }

        public bool DoesntHaveCreditAndDebit
        {
            get { return Posting.Debit == 0M && Posting.Credit == 0M; }
        }

        /// <summary>
        /// Unlike the AccountId setter, this sets both the id and the reference, so AccountRef is
        /// current at once. It raises no notice for AccountId itself, and account must not be null.
        /// </summary>
        public void LinkToNewAccount(GLAccount account)
        {
            Posting.AccountId = account.Id;
            Posting.AccountRef = account;
            NotifyPropertyChanged("AccountNumber");
            NotifyPropertyChanged("AccountDescription");
            NotifyPropertyChanged("InfoBureauName");
            NotifyPropertyChanged("CanHaveInfoBureau");
        }

        public bool CanHaveInfoBureau
        {
            get
            {
                // Only expense and revenue accounts take an info bureau. Without an account this
                // is false.
                return Posting.AccountRef != null && (Posting.AccountRef.Category == GLAccountCategory.Expense ||
                                                      Posting.AccountRef.Category == GLAccountCategory.Revenue);
            }
        }

        public IEnumerable<KeyValuePair<int, string>> AvailableInfoBureaux
        {
            get
            {
                if (m_AvailableInfoBureaux == null)
                {
                    // The key is built from the bureau collection type, a fixed label and Context.
                    // PostingCollectionModel builds the same key, so rows and their list share one
                    // cached entry per Context. The loader reads all bureaux and turns them into
                    // an array of id/identifiant pairs.
                    var key = Singleton<JCCache>.Instance.ComputeKey(typeof(InfoBureauCollection), "PostingCollectionItemModel", Context);
                    m_AvailableInfoBureaux =
                        Singleton<JCCache>.Instance.AddOrGetExisting(key, 5f,
                            () =>
                            {
                                var bureaux = new InfoBureauCollection(Context);
                                bureaux.Load();
                                return
                                    bureaux.Select(
                                        x => new KeyValuePair<int, string>(x.Id, x.Identifiant))
                                           .ToArray();

                            });
                }
                return m_AvailableInfoBureaux;
            }
        }

        public int InfoBureauId
        {
            // A null stored id reads as 0.
            get { return Posting.InfoBureauId ?? 0; }
            set
            {
                // Nullable Equals treats a null stored id as different from 0, so setting 0 on a
                // posting with no bureau stores 0 rather than keeping null.
                if (!Posting.InfoBureauId.Equals(value))
                {
                    Posting.InfoBureauId = value;
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("InfoBureauName");
                }
            }
        }

        public string InfoBureauName
        {
            get
            {
                // When the account cannot carry a bureau, the name is empty even if a bureau is
                // still stored on the posting.
                if (CanHaveInfoBureau)
                {
                    var bureau = Posting?.InfoBureau;
                    return bureau != null ? bureau.Identifiant : string.Empty;
                }
                return "";
            }
        }

        public bool HasMultiBureau
        {
            get
            {
                // Count() walks the cached list. This is true only when more than one bureau
                // exists.
                return AvailableInfoBureaux.Count() > 1;
            }
        }

        public bool ExcludeTPS
        {
            get { return m_ExcludeTPS; }
            set
            {
                // Metadata is created only when the flag actually changes. Turning a flag back off
                // leaves the metadata in place with the flag false, and SyncTaxMetaData then
                // removes it from the target posting.
                if (!Equals(value, m_ExcludeTPS))
                {
                    var meta = GetTaxMetaData(true);
                    meta.ExcludeTPS = value;
                    m_ExcludeTPS = value;
                }
            }
        }

        public bool ExcludeTVQ
        {
            get { return m_ExcludeTVQ; }
            set
            {
                if (!Equals(value, m_ExcludeTVQ))
                {
                    var meta = GetTaxMetaData(true);
                    meta.ExcludeTVQ = value;
                    m_ExcludeTVQ = value;
                }
            }
        }

        #endregion

        #region Functions

        /// <summary>
        /// When either flag is set, this posting's metadata object is assigned to the given
        /// posting. If that metadata is missing, the target is left untouched. When neither flag is
        /// set, the target's metadata is cleared.
        /// </summary>
        public void SyncTaxMetaData(GLPosting posting)
        {
            if (ExcludeTPS || ExcludeTVQ)
            {
                var meta = GetTaxMetaData();
                if (meta != null)
                {
                    posting.TaxMetaData = meta;
                }
            }
            else
            {
                if (posting.TaxMetaData != null)
                {
                    posting.TaxMetaData = null;
                }
            }
        }

        protected override void AttachData()
        {
            base.AttachData();
            // Refreshes the bound columns once new data is attached.
            NotifyPropertyChanged("AccountNumber");
            NotifyPropertyChanged("AccountDescription");
            NotifyPropertyChanged("Debit");
            NotifyPropertyChanged("Credit");
        }

        protected override void DetachData()
        {
            base.DetachData();
            // Clearing the cache makes the next read of Posting cast Data again.
            m_Posting = null;
        }

        protected override void InitializeValidationManager()
        {
            ValidationManager.Register("TransactionRef", Posting.ValidateTransactionRef);
            // The account check is registered under the AccountDescription key, so its error is
            // reported against the description column.
            ValidationManager.Register("AccountDescription", ValidateAccountRef);
            ValidationManager.Register("Debit", Posting.ValidateDebit);
        }

        /// <summary>
        /// The posting's own account check runs first. Only when it passes, and only for a new
        /// posting or a changed account id, is an inactive account reported. Existing postings that
        /// keep an inactive account pass.
        /// </summary>
        public void ValidateAccountRef(ValidationResult result)
        {
            Posting.ValidateAccountRef(result);
            if (!result.HasError)
            {
                if (Posting.IsNew || Posting.HasAttributeChanged(GLPostingAttributes.AccountId))
                {
                    if (Posting.AccountRef.IsInactive)
                    {
                        result.ErrorMessage = string.Format(CoreStrings.ErrPostingAccountInactive, Posting.AccountRef.Number);
                    }
                }

            }
        }

        /// <summary>
        /// With create false, this returns null when the posting has no metadata. With create true,
        /// it attaches new metadata and returns it.
        /// </summary>
        private GLPostingTaxMetaData GetTaxMetaData(bool create = false)
        {
            var meta = Posting.TaxMetaData;
            if (meta == null && create)
            {
                Posting.TaxMetaData = new GLPostingTaxMetaData();
                meta = Posting.TaxMetaData;
            }

            return meta;
        }

        #endregion

        /// <summary>
        /// Cast lazily from Data, and null when Data is not a GLPosting.
        /// </summary>
        internal GLPosting Posting
        {
            get
            {
                if (m_Posting == null)
                {
                    m_Posting = Data as GLPosting;
                }

                return m_Posting;
            }
        }
    }
}
