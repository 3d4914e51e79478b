namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// Fields of a plan line (crm.planitem).
    /// </summary>
    public enum PlanItemAttributes
    {
        IsActive,
        PlanId,
        ProductItemId,
        Quantity,
        QuantityBuy
    }
}
