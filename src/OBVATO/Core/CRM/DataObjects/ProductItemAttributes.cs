namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// Fields of a product item or option (crm.item).
    /// </summary>
    public enum ProductItemAttributes
    {
        BaseCode,
        Category,
        DescriptionStringId,
        IsActive,
        IsIncludedInDefaultPlan,
        IsQtyAllowed,
        ProductId,
        ProductItemParentId,
        QtyInDefaultPlan,
        SoumissionStringId,
        DisplayOrder,
        PJBDiscountAllowed,
        GroupWithId,
        HistoryOrder
    }
}
