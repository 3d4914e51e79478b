using OBVATO.Utilities;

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
    }

    public enum GLAccountSubCategory
    {
        [LocalizableDescription("AccountSubCategoryNotDefined", typeof(CoreStrings))]
        NotDefined = 0,
        [LocalizableDescription("AccountSubCategoryBank", typeof(CoreStrings))]
        Bank = 1,
        [LocalizableDescription("AccountSubCategoryCreditCard", typeof(CoreStrings))]
        CreditCard = 2,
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
    }
}
