namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// Fields of one price of a price list (crm.pricevalue).
    /// </summary>
    public enum PriceValueAttributes
    {
        IsLocked,
        PriceListId,
        PriceType,
        ProductItemId,
        Value
    }
}
