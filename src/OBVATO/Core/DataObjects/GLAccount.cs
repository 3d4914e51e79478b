using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using OBVATO.Utilities.Helpers;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// Members have no explicit values, so their order decides each number; insert new members only
    /// at the end.
    /// </summary>
    public enum GLAccountAttributes
    {        
        /// <summary>Compte</summary>
        Number,
        /// <summary>Nom</summary>
        Name,
        /// <summary>Categorie principale</summary>
        Category,
        /// <summary>Sous-categorie secondaire</summary>
        SubCategory,
        /// <summary>Jaune vide porte un X si true</summary>
       IsInactive,
        /// <summary>Affichage masqué si le balance est à zéro</summary>
        MaskIfBalanceIsZero,
        /// <summary>Metadata sous-categorie</summary>
        SubCategoryMetaData,
        /// <summary>Modele document cheque</summary>
        CheckPrintTemplateId,
        /// <summary>Metadata categorie</summary>
        CategoryMetaData,
        /// <summary>Optional sorting GroupId</summary>
        GroupId,
        // Left out of the copy when accounts are imported (balance and cashflow fields); no column
        // stores them.
        RemainingFunds,
        CreditBalance,
        GlCashflowClass,
    }

    /// <summary>
    /// An account of the general ledger (chart of accounts): its number, its localized name, its
    /// category (which decides its normal balance side), and for a bank, credit card or trust
    /// account the data of the account (SubCategoryMetaData, CategoryMetaData).
    /// </summary>
    public class GLAccount : BusinessObject
    {
        /// <summary>
        /// The system ids of the accounts that ApplyAmount finds by their role.
        /// </summary>
        public static class AccountNumber
        {
            /// <summary>Comptes clients (CAR)</summary>
            public const int AccountsReceivable = 103;
            /// <summary>Comptes fournisseurs (CAP)</summary>
            public const int AccountsPayable = 200;
        }

        private LocalizableString m_Name;
        private LazyBusinessObject<ClassificationItem> m_Group;
        private LazyBusinessObject<FinancialTemplate> m_CheckPrintTemplate;

        public GLAccount(Context context = null) : base(context)
        {
        }

        public GLAccount(int internalId, Context context = null) : base(internalId, context)
        {
        }

        public GLAccount(JCAttributeCollection attributes, Context context = null) : base(attributes, context)
        {
        }

        protected override void Initialize()
        {
            base.Initialize();
            m_Group = new LazyBusinessObject<ClassificationItem>(Singleton<ClassificationItemCreator>.Instance, this, GLAccountAttributes.GroupId, false, Context);
            m_CheckPrintTemplate = new LazyBusinessObject<FinancialTemplate>(Singleton<FinancialTemplateCreator>.Instance, this, GLAccountAttributes.CheckPrintTemplateId, false, Context);
        }

        internal override DataAccessBase GetDAInstance()
        {
            return new DAGLAccount(Context.Storage);
        }

        /// <summary>
        /// Texts edited through the object are written to their string list before it is saved.
        /// </summary>
        public override Status DoSave()
        {
            Status status = m_Name.SaveIfEdited(Context, ListTypeNames.GLAccountName);
            return status == Status.Success ? base.DoSave() : status;
        }

        public override string ToString()
        {
            return FullName;
        }

        /// <summary>
        /// The number and the name of the account ("1010 - Bank").
        /// </summary>
        public string FullName
        {
            get { return Name == null ? (Number ?? string.Empty) : Number + " - " + Name.Value; }
        }

        #region Validation

        protected override void InitializeValidationManager()
        {
            base.InitializeValidationManager();
            ValidationManager.Register(nameof(Number), ValidateNumber);
            ValidationManager.Register(nameof(Name), ValidateName);
            ValidationManager.Register(nameof(Category), ValidateCategory);
            ValidationManager.Register(nameof(IsInactive), ValidateInactive);
            ValidationManager.Register("Balance", ValidateBalance);
        }

        /// <summary>
        /// The account has a number that no other account has.
        /// </summary>
        public void ValidateNumber(ValidationResult result)
        {
            ValidationManager.ValidateStringNotEmpty(Number, CoreStrings.ErrGLAccountNumberEmpty, result);
            if (result.HasError || Context.IsImportOrMigration())
                return;

            Criteria criteria = new Criteria();
            criteria.Add(new Criterion(LedgerEntity.GLAccount, GLAccountAttributes.Number, Number.Trim(), Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            if (!IsNew)
                criteria.Add(new Criterion(LedgerEntity.GLAccount, StandardAttributes.Id, Id, Criterion.Operators.NotEqual), Criteria.LogicalOperartors.And);
            if (new GLAccountCollection(Context).QueryCount(criteria) > 0)
                result.ErrorMessage = CoreStrings.ErrGLAccountNumberExist;
        }

        /// <summary>
        /// The account has a name.
        /// </summary>
        public void ValidateName(ValidationResult result)
        {
            ValidationManager.ValidateStringNotEmpty(Name?.Value, CoreStrings.ErrGLAccountNameEmpty, result);
        }

        /// <summary>
        /// The account is of a category.
        /// </summary>
        public void ValidateCategory(ValidationResult result)
        {
            if (Category == GLAccountCategory.NotDefined)
                result.ErrorMessage = CoreStrings.ErrGLAccountCategoryEmpty;
        }

        /// <summary>
        /// An account the program books to itself (a system account of an office) stays active.
        /// </summary>
        public void ValidateInactive(ValidationResult result)
        {
            if (!IsInactive || IsNew)
                return;

            SystemAccountCollection systemAccounts = new SystemAccountCollection(Context);
            if (systemAccounts.QueryCount(new Criterion(LedgerEntity.SystemAccount, SystemAccountAttributes.AccountId, Id, Criterion.Operators.Equal)) > 0)
                result.ErrorMessage = CoreStrings.ErrGLAccountSystemInactive;
        }

        /// <summary>
        /// An account made inactive has no balance left.
        /// </summary>
        public void ValidateBalance(ValidationResult result)
        {
            if (!IsInactive || IsNew || !HasAttributeChanged(GLAccountAttributes.IsInactive))
                return;

            if (GetBalance(new DateRange()).AmountIsNotZero())
                result.ErrorMessage = CoreStrings.ErrGLAccountInactiveBalance;
        }

        #endregion

        #region Balance

        /// <summary>
        /// The balance of the postings of the range (of one office when infoBureauId is not 0,
        /// restricted by criteria when given): debits less credits for Debit, credits less debits
        /// for Credit, on the account's normal side for Default.
        /// </summary>
        public decimal GetBalance(DateRange range, GLBalanceKind kind = GLBalanceKind.Default, int infoBureauId = 0, ICriteria criteria = null)
        {
            Criteria filter = new Criteria();
            if (range != null)
                BTCriteria.AddDateRangeCriteria(filter, LedgerEntity.GLPosting, GLPostingAttributes.TransactionDate, range);
            if (infoBureauId != 0)
                filter.Add(new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.InfoBureauId, infoBureauId, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            if (criteria != null)
                filter.Add(criteria, Criteria.LogicalOperartors.And);

            decimal variation = BTGL.GetAccountVariation(this, filter.IsEmpty ? null : filter);
            if (kind == GLBalanceKind.Default)
                kind = BTGL.GetAccountBalanceKind(this);
            return kind == GLBalanceKind.Credit ? -variation : variation;
        }

        /// <summary>
        /// The balance at the date, or just before it (the day before) when excludeDate.
        /// </summary>
        public decimal GetBalance(DateTime date, bool excludeDate, GLBalanceKind kind = GLBalanceKind.Default)
        {
            DateTime end = excludeDate ? date.Date.AddDays(-1) : date.Date;
            return GetBalance(new DateRange(null, end), kind);
        }

        /// <summary>
        /// The sum of the debits posted to the account (null for a new account).
        /// </summary>
        public decimal? TotalDebit
        {
            get { return IsNew ? (decimal?)null : BTGL.GetAccountVariation(this, new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.Debit, 0, Criterion.Operators.NotEqual)); }
        }

        /// <summary>
        /// The sum of the credits posted to the account (null for a new account).
        /// </summary>
        public decimal? TotalCredit
        {
            get { return IsNew ? (decimal?)null : -BTGL.GetAccountVariation(this, new Criterion(LedgerEntity.GLPosting, GLPostingAttributes.Credit, 0, Criterion.Operators.NotEqual)); }
        }

        #endregion

        #region Properties

        public string Number
        {
            get { return Attributes[GLAccountAttributes.Number] as string; }
            set { SetAttribute(GLAccountAttributes.Number, value); }
        }

        /// <summary>
        /// The name, a localizable string of the "gl_account_name" list.
        /// </summary>
        public LocalizableString Name
        {
            get
            {
                if (m_Name == null && Attributes[GLAccountAttributes.Name] != null)
                    m_Name = Singleton<LocalizableStringManager>.Instance.GetLocalizableString(ListTypeNames.GLAccountName, Convert.ToInt32(Attributes[GLAccountAttributes.Name]), Context);
                return m_Name;
            }
            set { SetAttribute(GLAccountAttributes.Name, value, ref m_Name); }
        }

        public GLAccountCategory Category
        {
            get { return (GLAccountCategory)Convert.ToInt32(Attributes[GLAccountAttributes.Category] ?? 0); }
            set { SetAttribute(GLAccountAttributes.Category, value); }
        }

        public GLAccountSubCategory SubCategory
        {
            get { return (GLAccountSubCategory)Convert.ToInt32(Attributes[GLAccountAttributes.SubCategory] ?? 0); }
            set { SetAttribute(GLAccountAttributes.SubCategory, value); }
        }

        public bool IsInactive
        {
            get { return Convert.ToBoolean(Attributes[GLAccountAttributes.IsInactive]); }
            set { SetAttribute(GLAccountAttributes.IsInactive, value); }
        }

        public bool MaskIfBalanceIsZero
        {
            get { return Convert.ToBoolean(Attributes[GLAccountAttributes.MaskIfBalanceIsZero]); }
            set { SetAttribute(GLAccountAttributes.MaskIfBalanceIsZero, value); }
        }

        /// <summary>
        /// The data of a bank (BankAccountInfo) or credit card (CreditCardAccountInfo) account; one
        /// that has none stored yet gets an empty one, which its save then writes.
        /// </summary>
        public BaseMetaData SubCategoryMetaData
        {
            get
            {
                BaseMetaData value = ReadMetaData(GLAccountAttributes.SubCategoryMetaData);
                if (value == null && (SubCategory == GLAccountSubCategory.Bank || SubCategory == GLAccountSubCategory.CreditCard))
                {
                    value = SubCategory == GLAccountSubCategory.Bank ? (BaseMetaData)new BankAccountInfo() : new CreditCardAccountInfo();
                    Attributes[GLAccountAttributes.SubCategoryMetaData] = value;
                }
                return value;
            }
            set { SetMetaData(GLAccountAttributes.SubCategoryMetaData, value); }
        }

        /// <summary>
        /// The data of a trust account (TrustAccountInfo).
        /// </summary>
        public BaseMetaData CategoryMetaData
        {
            get { return ReadMetaData(GLAccountAttributes.CategoryMetaData); }
            set { SetMetaData(GLAccountAttributes.CategoryMetaData, value); }
        }

        public int? CheckPrintTemplateId
        {
            get { return Attributes[GLAccountAttributes.CheckPrintTemplateId] == null ? (int?)null : Convert.ToInt32(Attributes[GLAccountAttributes.CheckPrintTemplateId]); }
            set
            {
                if (SetNullableAttribute(GLAccountAttributes.CheckPrintTemplateId, value))
                {
                    m_CheckPrintTemplate.Reset();
                    NotifyPropertyChanged(nameof(CheckPrintTemplate));
                }
            }
        }

        /// <summary>
        /// The template the checks of the account are printed with.
        /// </summary>
        public FinancialTemplate CheckPrintTemplate
        {
            get { return m_CheckPrintTemplate.Value; }
            set { SetObjectProperty(nameof(CheckPrintTemplate), m_CheckPrintTemplate, value); }
        }

        public int? GroupId
        {
            get { return Attributes[GLAccountAttributes.GroupId] == null ? (int?)null : Convert.ToInt32(Attributes[GLAccountAttributes.GroupId]); }
            set
            {
                if (SetNullableAttribute(GLAccountAttributes.GroupId, value))
                {
                    m_Group.Reset();
                    NotifyPropertyChanged(nameof(Group));
                }
            }
        }

        /// <summary>
        /// The group (an item of the account groups classification) the account is sorted under.
        /// </summary>
        public ClassificationItem Group
        {
            get { return m_Group.Value; }
            set { SetObjectProperty(nameof(Group), m_Group, value); }
        }

        /// <summary>
        /// A meta data attribute as the object it holds; JSON text read from storage is turned
        /// into its object once.
        /// </summary>
        private BaseMetaData ReadMetaData(Enum attribute)
        {
            object value = Attributes[attribute];
            string text = value as string;
            if (text != null)
            {
                value = string.IsNullOrWhiteSpace(text) || text == "null" ? null : JsonConvert.DeserializeObject<BaseMetaData>(text, new MetaDataConverter());
                Attributes[attribute] = value;
            }
            return value as BaseMetaData;
        }

        private void SetMetaData(Enum attribute, BaseMetaData value, [CallerMemberName] string propertyName = null)
        {
            RemoveHandler(ReadMetaData(attribute), new PropertyChangedEventHandler(MetaDataChanged));
            SetAttribute(attribute, value, propertyName);
            AddHandler(value, new PropertyChangedEventHandler(MetaDataChanged));
        }

        internal override void FinishLoad()
        {
            base.FinishLoad();
            AddHandler(SubCategoryMetaData, new PropertyChangedEventHandler(MetaDataChanged));
            AddHandler(CategoryMetaData, new PropertyChangedEventHandler(MetaDataChanged));
        }

        /// <summary>
        /// An edit made in a meta data object of the account (a bank's last check number...) is an
        /// edit of the account, which its save then writes.
        /// </summary>
        private void MetaDataChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(sender == CategoryMetaData ? nameof(CategoryMetaData) : nameof(SubCategoryMetaData));
        }

        #endregion
    }

    /// <summary>
    /// The numbers are explicit, so stored categories keep their meaning even if members are
    /// reordered.
    /// </summary>
    public enum GLAccountCategory
    {
        [LocalizableDescription("AccountCategoryNotDefined", typeof(CoreStrings))]
        NotDefined = 0,
        [LocalizableDescription("AccountCategoryAsset", typeof(CoreStrings))]
        Asset = 1,
        [LocalizableDescription("AccountCategoryLiability", typeof(CoreStrings))]
        Liability = 2,
        [LocalizableDescription("AccountCategoryEquity", typeof(CoreStrings))]
        Equity = 3,
        [LocalizableDescription("AccountCategoryRevenue", typeof(CoreStrings))]
        Revenue = 4,
        [LocalizableDescription("AccountCategoryExpense", typeof(CoreStrings))]
        Expense = 5,
        [LocalizableDescription("AccountCategoryTrust", typeof(CoreStrings))]
        Trust = 6,
        /// <summary>
        /// UndepositedTrust has no LocalizableDescription, unlike the other categories, so it has
        /// no localized label.
        /// </summary>
        UndepositedTrust = 99,

        // Other names callers give the same values.
        [LocalizableDescription("AccountCategoryAsset", typeof(CoreStrings))]
        Assets = Asset,
        [LocalizableDescription("AccountCategoryExpense", typeof(CoreStrings))]
        Charge = Expense,
        [LocalizableDescription("AccountCategoryTrust", typeof(CoreStrings))]
        TrustFund = Trust,
        AccountFundTrustFidu = UndepositedTrust,
    }

    public enum GLAccountSubCategory
    {
        [LocalizableDescription("AccountSubCategoryNotDefined", typeof(CoreStrings))]
        NotDefined = 0,
        [LocalizableDescription("AccountSubCategoryBank", typeof(CoreStrings))]
        Bank = 1,
        [LocalizableDescription("AccountSubCategoryCreditCard", typeof(CoreStrings))]
        CreditCard = 2,

        // Other names callers give the same value.
        [LocalizableDescription("AccountSubCategoryNotDefined", typeof(CoreStrings))]
        None = NotDefined,
        [LocalizableDescription("AccountSubCategoryNotDefined", typeof(CoreStrings))]
        Zero = NotDefined,
    }


    /// <summary>
    /// Default is zero, so an uninitialized GLBalanceKind reads as Default rather than as Debit or
    /// Credit.
    /// </summary>
    public enum GLBalanceKind
    {
        Default = 0,
        Debit = 1,
        Credit = 2,

        // Another name callers give the same value (the account's natural balance).
        Balance = Default,
    }
}
