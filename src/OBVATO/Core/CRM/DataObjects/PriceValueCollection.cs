using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.CRM.DataAccess;

namespace OBVATO.Core.CRM.DataObjects
{
  /// <summary>
  /// Prices of a price list; under a plan line, the prices of its product item in the plan's
  /// price list.
  /// </summary>
  public class PriceValueCollection : BusinessObjectCollection<PriceValue>
  {
    public PriceValueCollection(Context context = null) :
      base(context)
    {
    }

    public PriceValueCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null) :
      base(parent, parentIdAttribute, assignParentTracker, context)
    {
    }

    /// <summary>
    /// Under a price list the rows of that list; under a plan line the rows of its product item,
    /// within the price list of the line's plan when it has one.
    /// </summary>
    protected override void AddDefaultWhere(QueryBuilder queryBuilder)
    {
      var planItem = Parent as PlanItem;
      if( planItem == null )
      {
        base.AddDefaultWhere(queryBuilder);
        return;
      }

      queryBuilder += "WHERE";
      queryBuilder += ColumnName(TrackingAttributes.Deleted) + "=" + queryBuilder.FormatParam(false, false);
      queryBuilder += "AND " + ColumnName(PriceValueAttributes.ProductItemId) + "=" + queryBuilder.FormatParam(planItem.ProductItemId, false);

      var plan = planItem.PlanRef;
      if( plan != null && plan.PriceListId != 0 )
      {
        queryBuilder += "AND " + ColumnName(PriceValueAttributes.PriceListId) + "=" + queryBuilder.FormatParam(plan.PriceListId, false);
      }
    }

    protected override void InitializeInstance(PriceValue instance)
    {
      var priceList = Parent as PriceList;
      if( priceList != null )
      {
        instance.PriceListRef = priceList;
      }
    }

    protected override IBusinessObjectCreator<PriceValue> InstanceCreator
    {
      get
      {
        return PriceValueCreator.Instance;
      }
    }

    internal override DataAccessBase CreateDAInstance()
    {
      return new DAPriceValue(Context.Storage);
    }
  }

}
