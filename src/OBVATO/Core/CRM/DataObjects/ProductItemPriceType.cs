namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// Kind of a price of a product item: bought once, yearly service, monthly rent, or a price
    /// that serves both buying and renting.
    /// </summary>
    public enum ProductItemPriceType
    {
        Buy = 0,
        Service = 1,
        RentMontly = 2,
        Both = 3,

        // The other names that callers give these kinds.
        Purchase = Buy,
        Rent = RentMontly
    }
}
