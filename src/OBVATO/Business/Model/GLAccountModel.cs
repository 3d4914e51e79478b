/*
 * Wraps a general-ledger account data object for editing, exposing its fields as properties that
 * raise change notifications only when a stored value actually differs. The account's category and
 * sub-category decide which metadata object is attached: trust info for the trust category, and
 * bank or credit-card info for those sub-categories. The metadata getters create or clear that
 * object on read, and the bank, credit-card and trust field properties read and write through
 * them, falling back to empty values when the wrong kind is attached. Lists of choices and
 * looked-up actors are cached on first read and reset when the values they depend on change.
 * Validation combines the account's own checks with a check that a liability trust account links
 * to an asset trust account.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OBVATO.Classes;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.Data;
using OBVATO.Core.DataObjects;
using OBVATO.Core.MetaData;
using OBVATO.Utilities;

namespace OBVATO.Business.Model
{
    public class GLAccountModel : BusinessObjectModel
    {
        /// <summary>
        /// Built once on first read of AvailableCategories; its content depends only on whether the
        /// account is a trust account.
        /// </summary>
        private List<GLAccountCategory> m_AvailableCategories;
        /// <summary>
        /// Rebuilt lazily after Category changes, because the allowed sub-categories depend on the
        /// category.
        /// </summary>
        private List<GLAccountSubCategory> m_AvailableSubCategories;
        /// <summary>
        /// Stays null if the account-group classification is not found, so the lookup is retried on
        /// every read until it succeeds.
        /// </summary>
        private List<ClassificationItem> m_AvailableGroups;

        /// <summary>
        /// Cached cast of the base Data; cleared in DetachData so a later read picks up newly
        /// attached data.
        /// </summary>
        private GLAccount m_Account;
        /// <summary>
        /// Cached actors, reset to null whenever their id changes through this model; null also
        /// means "not loaded yet".
        /// </summary>
        private Actor m_BankActor;
        private Actor m_CreditCardActor;

        /// <summary>
        /// The account is handed to the base model, and Account later recovers it from Data.
        /// </summary>
        public GLAccountModel(GLAccount account) : base(account) { }

        /// <summary>
        /// Picks the title from three cases: no account, a trust account, or any other account,
        /// with new accounts getting a "new" title instead of one carrying the number.
        /// </summary>
        public string GetTitle()
        {
            if( Account == null )
                return "Comptes";
            else if(Account.Category == GLAccountCategory.Trust)
            {
                return Account.IsNew ? "Nouveau compte de fidéicommis" : $"Compte de fidéicommis {Account.Number}";
            }
            else
            {
                return Account.IsNew ? "Nouveau compte de grand livre" : $"Compte de grand livre {Account.Number}";;
            }
        }

        /// <summary>
        /// Used throughout to restrict categories and sub-categories; false when no account is
        /// attached, so the other lists then follow the non-trust path.
        /// </summary>
        public bool IsTrustAccount
        {
            get
            {
                return Account != null && Account.Category == GLAccountCategory.Trust;
            }
        }

        public string Number
        {
            get { return Account.Number; }
            // The equality check keeps notifications from firing when a binding writes back an
            // unchanged value; the same pattern is used by every setter below.
            set
            {
                if( Account.Number != value )
                {
                    Account.Number = value;
                    NotifyPropertyChanged(nameof(Number));
                }
            }
        }

        public LocalizableString Name
        {
            get
            {
                // A missing name is created on first read, keyed "gl_account_name" with an empty
                // default, while the tracker is paused, so bound controls always get an object to
                // edit.
                if( Account.Name == null )
                {
                    Account.Tracker.Pause();
                    Account.Name = Singleton<LocalizableStringManager>.Instance.CreateLocalisableString("gl_account_name", String.Empty, null, Context);
                    Account.Tracker.Resume();
                }

                return Account.Name;
            }
            set
            {
                if( Account.Name != value )
                {
                    Account.Name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }

        public GLAccountCategory Category
        {
            get { return Account.Category; }
            // Changing the category also changes which metadata is attached, so CategoryMetaData
            // is re-announced, and the sub-category list is dropped to be rebuilt. For example,
            // moving an account with a CreditCard sub-category to Revenue yields an empty list on
            // next read, which resets the sub-category to None.
            set
            {
                if( Account.Category != value )
                {
                    Account.Category = value;
                    NotifyPropertyChanged(nameof(Category));
                    NotifyPropertyChanged(nameof(CategoryMetaData));      
                    AvailableSubCategories = null;
                }
            }
        }

        /// <summary>
        /// Trust accounts may only stay trust accounts; other accounts may take any of the five
        /// non-trust categories but never Trust.
        /// </summary>
        public List<GLAccountCategory> AvailableCategories
        {
            get
            {
                if( m_AvailableCategories == null )
                {
                    m_AvailableCategories = new List<GLAccountCategory>();

                    if( IsTrustAccount )
                    {
                        m_AvailableCategories.Add(GLAccountCategory.Trust);
                    }
                    else
                    {
                        m_AvailableCategories.Add(GLAccountCategory.Asset);
                        m_AvailableCategories.Add(GLAccountCategory.Liability);
                        m_AvailableCategories.Add(GLAccountCategory.Equity);
                        m_AvailableCategories.Add(GLAccountCategory.Revenue);
                        m_AvailableCategories.Add(GLAccountCategory.Charge);
                    }
                }

                return m_AvailableCategories;
            }
            private set
            {
                if( m_AvailableCategories != value )
                {
                    m_AvailableCategories = value;
                    NotifyPropertyChanged(nameof(AvailableCategories));
                }
            }
        }

        public GLAccountSubCategory SubCategory
        {
            // A trust account is forced to the Bank sub-category whenever this is read, without
            // raising a notification, so the bank metadata is always attached for it.
            get
            {
                if( IsTrustAccount )
                {
                    if( Account.SubCategory != GLAccountSubCategory.Bank )
                    {
                        Account.SubCategory = GLAccountSubCategory.Bank;
                    }
                }

                return Account.SubCategory;
            }
            set
            {
                if( Account.SubCategory != value )
                {
                    Account.SubCategory = value;
                    NotifyPropertyChanged(nameof(SubCategory));
                    NotifyPropertyChanged(nameof(SubCategoryMetaData));
                }
            }
        }
        
        /// <summary>
        /// Trust accounts get None and Bank, assets and liabilities get None, Bank and CreditCard,
        /// and every other category gets an empty list.
        /// </summary>
        public List<GLAccountSubCategory> AvailableSubCategories 
        {
            get 
            {
                if( m_AvailableSubCategories == null )
                {
                    m_AvailableSubCategories = new List<GLAccountSubCategory>();

                    if( IsTrustAccount )
                    {
                        m_AvailableSubCategories.Add(GLAccountSubCategory.None);
                        m_AvailableSubCategories.Add(GLAccountSubCategory.Bank);
                    }
                    else
                    {
                        if( Category == GLAccountCategory.Asset || 
                            Category == GLAccountCategory.Liability )
                        {
                            m_AvailableSubCategories.Add(GLAccountSubCategory.None);
                            m_AvailableSubCategories.Add(GLAccountSubCategory.Bank);
                            m_AvailableSubCategories.Add(GLAccountSubCategory.CreditCard);
                        }
                    }

                    // If the current sub-category is not allowed, it is reset to None through the
                    // setter, which also notifies SubCategoryMetaData. For a Revenue account the
                    // list stays empty, so CanHaveSubCategory becomes false.
                    if( !m_AvailableSubCategories.Contains(SubCategory) )
                        SubCategory = GLAccountSubCategory.None;
                }

                return m_AvailableSubCategories;
            }
            // Setting null here both notifies and forces the next read to rebuild the list;
            // CanHaveSubCategory is re-announced because it is computed from the list.
            private set 
            { 
                if( m_AvailableSubCategories != value )
                {
                    m_AvailableSubCategories = value;
                    NotifyPropertyChanged(nameof(AvailableSubCategories));
                    NotifyPropertyChanged(nameof(CanHaveSubCategory));
                }
            }
        }

        public bool CanHaveSubCategory
        {
            get { return AvailableSubCategories.Any(); }
        }

        public bool IsInactive
        {
            get { return Account.IsInactive; }
            // DisponibilityPlaceHolder is announced too, since its text is chosen from this flag.
            set
            {
                if( Account.IsInactive != value )
                {
                    Account.IsInactive = value;
                    NotifyPropertyChanged(nameof(IsInactive));
                    NotifyPropertyChanged(nameof(DisponibilityPlaceHolder));
                }
            }
        }

        public string DisponibilityPlaceHolder
        {
            get { return IsInactive ? ModelStrings.GLAccountUnavailable : ModelStrings.GLAccountDisponibility; }
        }

        /// <summary>
        /// Queried from the ledger on every read rather than cached, so it reflects transactions
        /// posted since the model was built.
        /// </summary>
        public bool HaveTransactions
        {
            get
            {
                return BTGL.AccountHaveTransaction(Account, Context);
            }
        }

        public bool MaskIfBalanceIsZero
        {
            get
            {
                return Account.MaskIfBalanceIsZero;
            }
            set
            {
                 if( Account.MaskIfBalanceIsZero != value )
                {
                    Account.MaskIfBalanceIsZero = value;
                    NotifyPropertyChanged(nameof(MaskIfBalanceIsZero));
                }
            }
        }

        public int? CheckPrintTemplateId
        {
            get
            {
                return Account.CheckPrintTemplateId;
            }
            // The template name is derived from the account's template, so it is re-announced
            // along with the id.
            set
            {
                if( Account.CheckPrintTemplateId != value )
                {
                    Account.CheckPrintTemplateId = value;  
                    NotifyPropertyChanged(nameof(CheckPrintTemplateName));                 
                    NotifyPropertyChanged(nameof(CheckPrintTemplateId));
                }
            }
        }

        /// <summary>
        /// Returns null when the account has no template.
        /// </summary>
        public string CheckPrintTemplateName
        {
            get
            {
                var template = Account.CheckPrintTemplate;
                return template?.Name.Value;
            }
        }

        /// <summary>
        /// Reading this property mutates the account: a Bank sub-category gets a BankAccountInfo
        /// and a CreditCard one gets a CreditCardAccountInfo when the attached object is of another
        /// type, and any other sub-category clears the metadata. An existing object of the right
        /// type is kept, so its entered values survive repeated reads.
        /// </summary>
        public BaseMetaData SubCategoryMetaData
        {
            get
            {
                var subCategory = SubCategory;
                if( subCategory == GLAccountSubCategory.Bank )
                {
                    // The type test replaces metadata left over from another sub-category, such as
                    // credit-card info on an account just switched to Bank.
                    if( !( Account.SubCategoryMetaData is BankAccountInfo ) )
                    {
                        Account.Tracker.Pause();
                        Account.SubCategoryMetaData = new BankAccountInfo();
                        Account.Tracker.Resume();
                    }
                }
                else if( subCategory == GLAccountSubCategory.CreditCard )
                {
                    if( !( Account.SubCategoryMetaData is CreditCardAccountInfo ) )
                    {
                        Account.Tracker.Pause();
                        Account.SubCategoryMetaData = new CreditCardAccountInfo();
                        Account.Tracker.Resume();
                    }
                }
                else
                {
                    Account.SubCategoryMetaData = null;
                }

                return Account.SubCategoryMetaData;
            }
        }

        /// <summary>
        /// As with the sub-category metadata, only the Trust category keeps a TrustAccountInfo;
        /// every other category has its metadata cleared to null each time this is read.
        /// </summary>
        public BaseMetaData CategoryMetaData
        {
            get
            {
                var category = Category;
                if( category == GLAccountCategory.Trust )
                {
                    if( !( Account.CategoryMetaData is TrustAccountInfo ) )
                    {
                        Account.Tracker.Pause();
                        Account.CategoryMetaData = new TrustAccountInfo();
                        Account.Tracker.Resume();
                    }
                }
                else
                {
                    Account.Tracker.Pause();
                    Account.CategoryMetaData = null;
                    Account.Tracker.Resume();
                }

                return Account.CategoryMetaData;
            }
        }
        /// <summary>
        /// A null group is read back as 0 by this getter, while the setter compares against the
        /// stored nullable value.
        /// </summary>
        public int? GroupId
        {
            get
            {
                return Account.GroupId.GetValueOrDefault();
            }
            set
            {
                if( Account.GroupId != value )
                {
                    Account.GroupId = value;
                    NotifyPropertyChanged(nameof(GroupId));
                    NotifyPropertyChanged(nameof(Group));
                }
            }
        }

        /// <summary>
        /// Returns the group object the account itself exposes; null when there is no account or no
        /// group.
        /// </summary>
        public ClassificationItem Group
        {
            get
            {
                if( Account != null &&
                    Account.Group != null )
                {
                    return Account.Group;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Flattens the account-group classification tree into one list. Ordering by a boolean puts
        /// false first, so items whose SystemId is None come before the rest, and each part is then
        /// sorted by PathValue; with paths "B" and "A" plus a None item, the result is None, "A",
        /// "B".
        /// </summary>
        public List<ClassificationItem> AvailableGroups
        {
            get
            {
                if( m_AvailableGroups == null )
                {
                    var accountGroupDef = BTClassification.GetClassificationDef(Context, ClassificationSystemIds.AccountGroup, false);

                    if( accountGroupDef != null )
                    {
                        m_AvailableGroups = accountGroupDef.Items.GetRecursiveList()
                            .OrderBy(x => x.SystemId != StandardSystemIds.None)
                            .ThenBy(x => x.PathValue).ToList();
                    }
                }

                return m_AvailableGroups;
            }
        }

        /// <summary>
        /// Reads 0 when the sub-category is not Bank, and writes are ignored then, because the cast
        /// to BankAccountInfo yields null.
        /// </summary>
        public int BankActorId
        {
            get
            {
                var bankAccountInfo = SubCategoryMetaData as BankAccountInfo;

                return bankAccountInfo?.BankActorId ?? 0;
            }
            set
            {
                var bankAccountInfo = SubCategoryMetaData as BankAccountInfo;

                if( bankAccountInfo != null 
                    && bankAccountInfo.BankActorId != value )
                {
                    bankAccountInfo.BankActorId = value;
                    // Dropping the cached actor makes BankActor load the actor for the new id on
                    // its next read.
                    m_BankActor = null;
                    NotifyPropertyChanged(nameof(BankActorId));
                    NotifyPropertyChanged(nameof(BankActor));
                }
            }
        }

        public Actor BankActor
        {
            get
            {
                if( m_BankActor == null )
                {
                    var id = BankActorId;
                    // Ids of 0 or below give no actor; since null is also the "not loaded" marker,
                    // such ids are simply re-checked on each read without creating anything.
                    m_BankActor = id > 0 ? Singleton<ActorCreator>.Instance.Create(id, Context) : null;
                }

                return m_BankActor;
            }
        }

        /// <summary>
        /// The bank fields below share one rule: they read as an empty string unless bank metadata
        /// is attached, and their setters do nothing in that case.
        /// </summary>
        public string BankNumber
        {
            get
            {
                var bankAccountInfo = SubCategoryMetaData as BankAccountInfo;

                return bankAccountInfo?.BankNumber ?? String.Empty;
            }
            set
            {
                var bankAccountInfo = SubCategoryMetaData as BankAccountInfo;

                if( bankAccountInfo != null 
                    && bankAccountInfo.BankNumber != value)
                {
                    bankAccountInfo.BankNumber = value;
                    NotifyPropertyChanged(nameof(BankNumber));
                }
            }
        }

        public string BankBranch
        {
            get
            {
                var bankAccountInfo = SubCategoryMetaData as BankAccountInfo;

                return bankAccountInfo?.SuccursalNumber ?? String.Empty;
            }
            set
            {
                var bankAccountInfo = SubCategoryMetaData as BankAccountInfo;

                if( bankAccountInfo != null 
                    && bankAccountInfo.SuccursalNumber != value)
                {
                    bankAccountInfo.SuccursalNumber = value;
                    NotifyPropertyChanged(nameof(BankBranch));
                }
            }
        }
        public string BankFolio
        {
            get
            {
                var bankAccountInfo = SubCategoryMetaData as BankAccountInfo;

                return bankAccountInfo?.Folio ?? String.Empty;
            }
            set
            {
                var bankAccountInfo = SubCategoryMetaData as BankAccountInfo;

                if( bankAccountInfo != null 
                    && bankAccountInfo.Folio != value)
                {
                    bankAccountInfo.Folio = value;
                    NotifyPropertyChanged(nameof(BankFolio));
                }
            }
        }

        public string BankAccountName
        {
            get
            {
                var bankAccountInfo = SubCategoryMetaData as BankAccountInfo;

                return bankAccountInfo?.Entitled ?? String.Empty;
            }
            set
            {
                var bankAccountInfo = SubCategoryMetaData as BankAccountInfo;

                if( bankAccountInfo != null
                    && bankAccountInfo.Entitled != value )
                {
                    bankAccountInfo.Entitled = value;
                    NotifyPropertyChanged(nameof(BankAccountName));
                }
            }
        }

        /// <summary>
        /// The metadata stores the last check number, while this property shows the next one: the
        /// getter derives the next number from the stored info, and the setter converts an entered
        /// next number back into a last number before comparing and storing it.
        /// </summary>
        public string BankNextCheckNumber
        {
            get
            {
                return CheckHelper.GetNextCheckNumber(SubCategoryMetaData as BankAccountInfo);
            }
            set
            {
                var bankAccountInfo = SubCategoryMetaData as BankAccountInfo;
                var lastCheckNumber = CheckHelper.GetLastCheckNumber(value);

                if( bankAccountInfo != null
                    && bankAccountInfo.LastCheckNumber != lastCheckNumber )
                {
                    bankAccountInfo.LastCheckNumber = lastCheckNumber;
                    NotifyPropertyChanged(nameof(BankNextCheckNumber));
                }
            }
        }

        /// <summary>
        /// Credit-card metadata stores its issuer in a field named BankActorId; this reads 0 and
        /// ignores writes unless credit-card metadata is attached.
        /// </summary>
        public int CreditCardActorId
        {
            get
            {
                var creditCardAccountInfo = SubCategoryMetaData as CreditCardAccountInfo;

                return creditCardAccountInfo?.BankActorId ?? 0;
            }
            set
            {
                var creditCardAccountInfo = SubCategoryMetaData as CreditCardAccountInfo;

                if( creditCardAccountInfo != null 
                    && creditCardAccountInfo.BankActorId != value)
                {
                    creditCardAccountInfo.BankActorId = value;
                    m_CreditCardActor = null;
                    NotifyPropertyChanged(nameof(CreditCardActorId));
                    NotifyPropertyChanged(nameof(CreditCardActor));
                }
            }
        }

        /// <summary>
        /// Cached the same way as BankActor, reloaded after CreditCardActorId changes.
        /// </summary>
        public Actor CreditCardActor
        {
            get
            {
                if( m_CreditCardActor == null )
                {
                    var id = CreditCardActorId;
                    m_CreditCardActor = id > 0 ? Singleton<ActorCreator>.Instance.Create(id, Context) : null;
                }

                return m_CreditCardActor;
            }
        }

        /// <summary>
        /// Like the bank fields, these read empty and ignore writes unless the sub-category is
        /// CreditCard.
        /// </summary>
        public string CreditCardNumber
        {
            get
            {
                var creditCardAccountInfo = SubCategoryMetaData as CreditCardAccountInfo;

                return creditCardAccountInfo?.CreditCardNumber ?? String.Empty;
            }
            set
            {
                var creditCardAccountInfo = SubCategoryMetaData as CreditCardAccountInfo;

                if( creditCardAccountInfo != null 
                    && creditCardAccountInfo.CreditCardNumber != value)
                {
                    creditCardAccountInfo.CreditCardNumber = value;
                    NotifyPropertyChanged(nameof(CreditCardNumber));
                }
            }
        }

        public string CreditCardAccountName
        {
            get
            {
                var creditCardAccountInfo = SubCategoryMetaData as CreditCardAccountInfo;

                return creditCardAccountInfo?.Entitled ?? String.Empty;
            }
            set
            {
                var creditCardAccountInfo = SubCategoryMetaData as CreditCardAccountInfo;

                if( creditCardAccountInfo != null
                    && creditCardAccountInfo.Entitled != value )
                {
                    creditCardAccountInfo.Entitled = value;
                    NotifyPropertyChanged(nameof(CreditCardAccountName));
                }
            }
        }

        /// <summary>
        /// The trust fields read null and ignore writes unless the category is Trust, because
        /// CategoryMetaData holds a TrustAccountInfo only then.
        /// </summary>
        public DateTime? TrustAccountStartDate
        {
            get
            {
                var trustAccountInfo = CategoryMetaData as TrustAccountInfo;

                return trustAccountInfo?.StartDate;
            }
            set
            {
                var trustAccountInfo = CategoryMetaData as TrustAccountInfo;

                if( trustAccountInfo != null
                    && trustAccountInfo.StartDate != value )
                {
                    trustAccountInfo.StartDate = value;
                    NotifyPropertyChanged(nameof(TrustAccountStartDate));
                }
            }
        }

        public DateTime? TrustAccountEndDate
        {
            get
            {
                var trustAccountInfo = CategoryMetaData as TrustAccountInfo;

                return trustAccountInfo?.EndDate;
            }
            set
            {
                var trustAccountInfo = CategoryMetaData as TrustAccountInfo;

                if( trustAccountInfo != null
                    && trustAccountInfo.EndDate != value )
                {
                    trustAccountInfo.EndDate = value;
                    NotifyPropertyChanged(nameof(TrustAccountEndDate));
                }
            }
        }

        public TrustAccountType? TrustAccountType
        {
            get
            {
                var trustAccountInfo = CategoryMetaData as TrustAccountInfo;

                return trustAccountInfo?.Type;
            }
            set
            {
                var trustAccountInfo = CategoryMetaData as TrustAccountInfo;

                if( trustAccountInfo != null
                    && trustAccountInfo.Type != value )
                {
                    trustAccountInfo.Type = value;
                    NotifyPropertyChanged(nameof(TrustAccountType));
                }
            }
        }

        /// <summary>
        /// Holds the id of another account; ValidateLinkedGLAccount requires it for liability trust
        /// accounts.
        /// </summary>
        public int? TrustAccountLinkedGLAccount
        {
            get
            {
                var trustAccountInfo = CategoryMetaData as TrustAccountInfo;

                return trustAccountInfo?.TrustAccountLinkedGLAccount;
            }
            set
            {
                var trustAccountInfo = CategoryMetaData as TrustAccountInfo;

                if( trustAccountInfo != null
                    && trustAccountInfo.TrustAccountLinkedGLAccount != value )
                {
                    trustAccountInfo.TrustAccountLinkedGLAccount = value;
                    NotifyPropertyChanged(nameof(TrustAccountLinkedGLAccount));
                }
            }
        }

        protected override void AttachData()
        {
            base.AttachData();

            // A null property name tells listeners that every property may have changed, so all
            // bindings refresh after new data is attached.
            NotifyPropertyChanged(null);
        }

        protected override void DetachData()
        {
            base.DetachData();

            // Without this reset, Account would keep returning the detached object.
            m_Account = null;
        }

        /// <summary>
        /// Only liability trust accounts are checked: a missing link is an error, and otherwise the
        /// linked account is loaded and wrapped in a second model to read its trust type. If the
        /// linked account is not a trust account, that model's CategoryMetaData clears its
        /// metadata, its type reads null, and the wrong-type error is set.
        /// </summary>
        public void ValidateLinkedGLAccount(ValidationResult result)
        {
            if( TrustAccountType == OBVATO.Core.MetaData.TrustAccountType.Liability )
            {
                if( !TrustAccountLinkedGLAccount.HasValue )
                {
                    result.ErrorMessage = CoreStrings.NoLinkedGLAccountError;
                }
                else
                {
                    var trustAccount = new GLAccountModel(Singleton<GLAccountCreator>.Instance.Create(TrustAccountLinkedGLAccount.Value, Context));

                    if( trustAccount.TrustAccountType != OBVATO.Core.MetaData.TrustAccountType.Asset )
                    {
                        result.ErrorMessage = CoreStrings.LinkedGLAccountWrongType;
                    }
                }
            }
        }

        protected override void InitializeValidationManager()
        {
            // Each key maps a validated field to a check; all checks but the last come from the
            // account object, and the last runs the linked-account check defined above.
            ValidationManager.Register("Number", Account.ValidateNumber);
            ValidationManager.Register("Name", Account.ValidateName);
            ValidationManager.Register("Category", Account.ValidateCategory);
            ValidationManager.Register("IsInative", Account.ValidateInactive);
            ValidationManager.Register("Balance", Account.ValidateBalance);
            ValidationManager.Register("LinkedGLAccount", ValidateLinkedGLAccount);
        }

        public override bool IsValid()
        {
            var valid = base.IsValid();

            return valid;
        }

        /// <summary>
        /// Resolved lazily from the base Data; it is null when the attached data is not a
        /// GLAccount, which GetTitle, IsTrustAccount and Group allow for while the other properties
        /// assume an account.
        /// </summary>
        internal GLAccount Account
        {
            get
            {
                if( m_Account == null )
                {
                    m_Account = Data as GLAccount;
                }

                return m_Account;
            }
        }
    }
}
