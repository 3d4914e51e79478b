namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// Fields of a dated price list (crm.pricelist); None names no field (a price list collection under a product).
    /// </summary>
    public enum PriceListAttributes
    {
        None,
        Description,
        EndDate,
        StartDate,
        ProductId
    }
}
