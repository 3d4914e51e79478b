/*
 * Lists the rights a share category can carry, and tags each right with a CoreStrings resource key
 * for its label. Values are implicit, from CanVote = 0 to VetoRight = 8, so inserting a right
 * mid-list renumbers every right after it.
 */
using OBVATO.Utilities;

namespace OBVATO.Core.DataObjects
{
  public enum IndexedShareCategoryRights
  {
    [LocalizableDescription("ShareCategoryCanVote", typeof(CoreStrings))]
    CanVote,
    [LocalizableDescription("ShareCategoryDividendRight", typeof(CoreStrings))]
    DividendRight,
    [LocalizableDescription("ShareCategoryDividendDiscretionary", typeof(CoreStrings))]
    DividendDiscretionary,
    [LocalizableDescription("ShareCategoryConversionRight", typeof(CoreStrings))]
    ConversionRight,
    [LocalizableDescription("ShareCategoryCompanyRedemptionRight", typeof(CoreStrings))]
    CompanyRedemptionRight,
    [LocalizableDescription("ShareCategoryShareholderRedemptionRight", typeof(CoreStrings))]
    ShareholderRedemptionRight,
    [LocalizableDescription("ShareCategoryPurchaseRight", typeof(CoreStrings))]
    PurchaseRight,
    [LocalizableDescription("ShareCategoryPreemptionRight", typeof(CoreStrings))]
    PreemptionRight,
    /// <summary>
    /// VetoRight is the last right, value 8; add new rights after it so existing numbers stay the
    /// same.
    /// </summary>
    [LocalizableDescription("ShareCategoryVetoRight", typeof(CoreStrings))]
    VetoRight
  }
}
