/*
 * Describes version 1.0 of the storage schema named business\crm for the CRM entities. The
 * constructor registers each CRMEntity value with a table name and a callback that maps that
 * entity's attribute enums to column names. Each callback maps the id first, then the shared
 * tracking columns through AddTrackingMappings, then the entity's own attributes. BuildCreateQuery
 * supplies the table creation script. The protected constructor and the virtual product item
 * mapping let a derived schema reuse these registrations under another version number.
 */
using System;

using OBVATO.Utilities.Logging;
using OBVATO.Core.DataObjects;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.CRM.Schemas;

namespace OBVATO.Core.CRM.DataAccess
{
  /// <summary>
  /// Binds CRMEntity, the schema name and a version to the base DASchema; all table registration
  /// happens during construction.
  /// </summary>
  internal class DACRMSchema_1_0 : DASchema
  {
    /// <summary>
    /// Schema name passed to the base for every version; the verbatim string keeps the backslash
    /// literal.
    /// </summary>
    private static string c_name = @"business\crm";
    /// <summary>
    /// Cache for the Log property, filled on first access.
    /// </summary>
    private Logger m_logger;

    /// <summary>
    /// Fixes the version at 1.0: new DACRMSchema_1_0(storage) chains to the protected constructor
    /// with new Version(1,0).
    /// </summary>
    public DACRMSchema_1_0(DbStorage storage) : this(new Version(1,0), storage)
    {
    }

    /// <summary>
    /// Protected so a subclass can pass a higher version while keeping the same name, entity type
    /// and table registrations.
    /// </summary>
    protected DACRMSchema_1_0(Version version, DbStorage storage) : 
      base(typeof(CRMEntity), c_name, version, storage)
    {
      // Each registration pairs an entity with its table and a mapping builder; the builder is
      // passed as a method group and is not called here, so the base decides when to run it.
      RegisterTable(CRMEntity.Plan, "crm.plan", BuildPlanMapping);
      RegisterTable(CRMEntity.PlanItem, "crm.planitem", BuildPlanItemMapping);
      RegisterTable(CRMEntity.PlanItemPrice, "crm.planprice", BuildPlanItemPriceMapping);
      RegisterTable(CRMEntity.PriceList, "crm.pricelist", BuildPriceListMapping);
      RegisterTable(CRMEntity.PriceValue, "crm.pricevalue", BuildPriceValueMapping);
      RegisterTable(CRMEntity.Product, "crm.product", BuildProductMapping);
      RegisterTable(CRMEntity.ProductItem, "crm.item", BuildProductItemMapping);
      RegisterTable(CRMEntity.ProductItemPrice, "crm.productitemprice", BuildProductItemPriceMapping);
      RegisterTable(CRMEntity.StringData, "crm.stringtranslation", BuildStringDataMapping);
    }

    /// <summary>
    /// Starts from a builder created by the storage and appends the stored table script as the
    /// whole creation query.
    /// </summary>
    protected override QueryBuilder BuildCreateQuery()
    {
      var query = Storage.CreateQueryBuilder();

      query += Scripts.tables;

      return query;
    }

    /// <summary>
    /// Maps plan attributes to crm.plan columns. The three amount groups (buy, periodic and buy
    /// service) each keep subtotal, QST, GST and total in separate columns, next to the two tax
    /// rates.
    /// </summary>
    private void BuildPlanMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      // All nine builders call this right after the id mapping, so every registered table gets the
      // same tracking mappings.
      AddTrackingMappings(mapper);

      mapper.AddMapping(PlanAttributes.Archived, "archived");
      mapper.AddMapping(PlanAttributes.BeginDate, "start_date");
      mapper.AddMapping(PlanAttributes.BillingDate, "billing_date");
      mapper.AddMapping(PlanAttributes.BuyMode, "buymode");
      mapper.AddMapping(PlanAttributes.BuySubTotal, "buysubtotal");
      mapper.AddMapping(PlanAttributes.BuyTaxQst, "buytaxqst");
      mapper.AddMapping(PlanAttributes.BuyTaxGst, "buytaxgst");
      mapper.AddMapping(PlanAttributes.BuyTotal, "buytotal");
      mapper.AddMapping(PlanAttributes.CancellationDate, "cancellation_date");
      mapper.AddMapping(PlanAttributes.ClientId, "client_id");      
      mapper.AddMapping(PlanAttributes.MatterId, "matter_id");
      mapper.AddMapping(PlanAttributes.EndDate, "end_date");
      mapper.AddMapping(PlanAttributes.Number, "number");
      mapper.AddMapping(PlanAttributes.PeriodicSubTotal, "periodicsubtotal");
      mapper.AddMapping(PlanAttributes.PeriodicTaxQst, "periodictaxqst");
      mapper.AddMapping(PlanAttributes.PeriodicTaxGst, "periodictaxgst");
      mapper.AddMapping(PlanAttributes.PeriodicTotal, "periodictotal");
      mapper.AddMapping(PlanAttributes.BuyServiceSubTotal, "buyservicesubtotal");
      mapper.AddMapping(PlanAttributes.BuyServiceTaxQst, "buyservicetaxqst");
      mapper.AddMapping(PlanAttributes.BuyServiceTaxGst, "buyservicetaxgst");
      mapper.AddMapping(PlanAttributes.BuyServiceTotal, "buyservicetotal");
      mapper.AddMapping(PlanAttributes.QST_Rate, "qstrate");
      mapper.AddMapping(PlanAttributes.GST_HST_Rate, "gstrate");
      mapper.AddMapping(PlanAttributes.ProductId, "product_id");
      mapper.AddMapping(PlanAttributes.Status, "status");
      mapper.AddMapping(PlanAttributes.PriceListId, "pricelist_id");
      mapper.AddMapping(PlanAttributes.LastInvoiceDate, "lastinvoice_date");
      mapper.AddMapping(PlanAttributes.ModifyPlanId, "modifyplan_id");
    }

    /// <summary>
    /// A plan item links a plan (plan_id) to a product item (item_id) and keeps quantity and
    /// quantitybuy in separate columns.
    /// </summary>
    private void BuildPlanItemMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddTrackingMappings(mapper);

      mapper.AddMapping(PlanItemAttributes.IsActive, "isactive");
      mapper.AddMapping(PlanItemAttributes.PlanId, "plan_id");
      mapper.AddMapping(PlanItemAttributes.ProductItemId, "item_id");
      mapper.AddMapping(PlanItemAttributes.Quantity, "quantity");
      mapper.AddMapping(PlanItemAttributes.QuantityBuy, "quantitybuy");    
    }
  
    /// <summary>
    /// Builds the crm.planprice mapping from ProductItemPriceAttributes, so its columns match the
    /// product item price mapping below.
    /// </summary>
    private void BuildPlanItemPriceMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddTrackingMappings(mapper);     

      mapper.AddMapping(ProductItemPriceAttributes.InterventionId, "interventionid");
      mapper.AddMapping(ProductItemPriceAttributes.IsActive, "isactive");
      mapper.AddMapping(ProductItemPriceAttributes.PriceType, "pricetype");
      mapper.AddMapping(ProductItemPriceAttributes.ProductItemId, "item_id");    
    }

    /// <summary>
    /// A price list belongs to a product and has an active window; StartDate and EndDate are stored
    /// in activestart and activeend.
    /// </summary>
    private void BuildPriceListMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddTrackingMappings(mapper);

      mapper.AddMapping(PriceListAttributes.Description, "description");
      mapper.AddMapping(PriceListAttributes.EndDate, "activeend");
      mapper.AddMapping(PriceListAttributes.StartDate, "activestart");
      mapper.AddMapping(PriceListAttributes.ProductId, "product_id");
    }

    /// <summary>
    /// A price value holds one price for a product item and a price type within a price list; Value
    /// is stored in the price column.
    /// </summary>
    private void BuildPriceValueMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddTrackingMappings(mapper);

      mapper.AddMapping(PriceValueAttributes.IsLocked, "islocked");
      mapper.AddMapping(PriceValueAttributes.PriceListId, "pricelist_id");
      mapper.AddMapping(PriceValueAttributes.PriceType, "pricetype");
      mapper.AddMapping(PriceValueAttributes.ProductItemId, "item_id");
      mapper.AddMapping(PriceValueAttributes.Value, "price");
    }

    /// <summary>
    /// A product stores only a base code and a string id for its description, not the description
    /// text.
    /// </summary>
    private void BuildProductMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddTrackingMappings(mapper);

      mapper.AddMapping(ProductAttributes.BaseCode, "basecode");
      mapper.AddMapping(ProductAttributes.DescriptionStringId, "desc_stringid");
    }

    private void BuildProductItemPriceMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddTrackingMappings(mapper);     

      mapper.AddMapping(ProductItemPriceAttributes.InterventionId, "interventionid");
      mapper.AddMapping(ProductItemPriceAttributes.IsActive, "isactive");
      mapper.AddMapping(ProductItemPriceAttributes.PriceType, "pricetype");
      mapper.AddMapping(ProductItemPriceAttributes.ProductItemId, "item_id");    
    }

    /// <summary>
    /// Virtual, unlike the other builders, so a derived schema can change the product item columns.
    /// A method group delegate binds to the override, so the constructor registers the derived
    /// version.
    /// </summary>
    protected virtual void BuildProductItemMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddTrackingMappings(mapper);

      mapper.AddMapping(ProductItemAttributes.BaseCode, "basecode");
      mapper.AddMapping(ProductItemAttributes.Category, "category");
      mapper.AddMapping(ProductItemAttributes.DescriptionStringId, "desc_stringid");
      mapper.AddMapping(ProductItemAttributes.IsActive, "isactive");
      mapper.AddMapping(ProductItemAttributes.IsIncludedInDefaultPlan, "plandefault");
      mapper.AddMapping(ProductItemAttributes.IsQtyAllowed, "qtyallowed");
      mapper.AddMapping(ProductItemAttributes.ProductId, "product_id");
      // parent_id links an item to another item; ProductItemCollection treats 0 as an item with no
      // parent.
      mapper.AddMapping(ProductItemAttributes.ProductItemParentId, "parent_id");
      mapper.AddMapping(ProductItemAttributes.QtyInDefaultPlan, "qtydefault");
      mapper.AddMapping(ProductItemAttributes.SoumissionStringId, "soumission_stringid");
      mapper.AddMapping(ProductItemAttributes.DisplayOrder, "displayorder");
      mapper.AddMapping(ProductItemAttributes.PJBDiscountAllowed, "pjbdiscount");
      mapper.AddMapping(ProductItemAttributes.GroupWithId, "groupwith_id");
      mapper.AddMapping(ProductItemAttributes.HistoryOrder, "historyorder");
    }

    /// <summary>
    /// Each translated string keeps its English and French text in one row.
    /// </summary>
    private void BuildStringDataMapping(StorageAttributesMapper mapper)
    {
      mapper.AddMapping(StandardAttributes.Id, "id");
      AddTrackingMappings(mapper);

      mapper.AddMapping(StringDataAttributes.English, "english");
      mapper.AddMapping(StringDataAttributes.French, "french");
    }

    /// <summary>
    /// Created lazily on first access and then reused from m_logger.
    /// </summary>
    private Logger Log
    {
      get
      {
        if (m_logger == null)
          m_logger = Logger.GetLogger("OBVATO.Core.DataAccess.DAInHouse_1_1");

        return m_logger;
      }
    }
  }
}
