/*
 * Names the fields of a plan so that code can refer to a plan attribute by enum value. The fields
 * cover dates, buy and periodic amounts with their QST and GST parts and totals, tax rates, and
 * the client, matter, product and price list ids.
 */
namespace OBVATO.Core.CRM.DataObjects
{
    /// <summary>
    /// Fields of a plan (crm.plan).
    /// </summary>
    public enum PlanAttributes
    {
        Archived,
        BeginDate,
        BillingDate,
        BuyMode,
        BuySubTotal,
        BuyTaxQst,
        BuyTaxGst,
        BuyTotal,
        CancellationDate,
        ClientId,
        MatterId,
        EndDate,
        Number,
        PeriodicSubTotal,
        PeriodicTaxQst,
        PeriodicTaxGst,
        PeriodicTotal,
        BuyServiceSubTotal,
        BuyServiceTaxQst,
        BuyServiceTaxGst,
        BuyServiceTotal,
        QST_Rate,
        GST_HST_Rate,
        ProductId,
        Status,
        PriceListId,
        LastInvoiceDate,
        ModifyPlanId
    }
}
