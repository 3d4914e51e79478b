/*
 * Defines the dispositions that can bind a share category, each with the key of its localized
 * label, and the columns of the share category search index row.
 */
using OBVATO.Core.Common;
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
    /// <summary>
    /// The members are numbered explicitly from 0 to 5, so a stored disposition keeps its meaning
    /// only while these numbers stay the same.
    /// </summary>
    public enum IndexedShareCategoryDispositions
    {
        [LocalizableDescription("ShareCategoryReimbursementRight", typeof(CoreStrings))]
        ReimbursementRight = 0,

        [LocalizableDescription("ShareCategoryShareholderAgreementSubjection", typeof(CoreStrings))]
        ShareholderAgreementSubjection = 1,

        [LocalizableDescription("ShareCategoryUnanimousShareholderAgreementSubjection", typeof(CoreStrings))]
        UnanimousShareholderAgreementSubjection = 2,

        [LocalizableDescription("ShareCategoryCompanyChargesSubjection", typeof(CoreStrings))]
        CompanyChargesSubjection = 3,

        [LocalizableDescription("ShareCategoryEndorsementSubjection", typeof(CoreStrings))]
        EndorsementSubjection = 4,

        [LocalizableDescription("ShareCategoryHasTransfertRestrictions", typeof(CoreStrings))]
        HasTransfertRestrictions = 5,
    }

    /// <summary>
    /// Columns of a share category row: its corporation, name, voting and dividend terms, shares
    /// issued, classifications, period, value per share, rights, dispositions and series.
    /// </summary>
    public enum IndexedShareCategoryAttributes
    {
        CorporationId,

        Name,        

        Description,

        Voting,

        Dividends,

        SharesIssued,

        /// <summary>CLASSIFICATION DEFINITIONS</summary>
        ClassificationDefIds,

        /// <summary>CLASSIFICATION ITEMS</summary>
        ClassificationItemIds,

        /// <summary>START</summary>
        Start,

        /// <summary>END</summary>
        End,

        ValuePerShare,

        /// <summary>
        /// SHARE CATEGORY RIGHTS 
        /// Right can be transferable or not
        /// </summary>
        Rights,

        Dispositions,

        /// <summary>
        /// SHARE CATEGORY SERIE
        /// </summary>
        Series,
    }
}
