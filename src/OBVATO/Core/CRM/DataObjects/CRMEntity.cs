namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// The CRM tables (DACRMSchema_1_0), named in criteria and sort descriptors.
    /// </summary>
    public enum CRMEntity
    {
        Plan,
        PlanItem,
        PlanItemPrice,
        PriceList,
        PriceValue,
        Product,
        ProductItem,
        ProductItemPrice,
        StringData
    }
}
