namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// Fields of a product (crm.product).
    /// </summary>
    public enum ProductAttributes
    {
        BaseCode,
        DescriptionStringId
    }
}
