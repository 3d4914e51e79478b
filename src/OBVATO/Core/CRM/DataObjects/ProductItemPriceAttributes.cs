namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// Fields of a price setting of a product item (crm.productitemprice, crm.planprice).
    /// </summary>
    public enum ProductItemPriceAttributes
    {
        InterventionId,
        IsActive,
        PriceType,
        ProductItemId
    }
}
