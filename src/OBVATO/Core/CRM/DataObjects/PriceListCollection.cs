using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.CRM.DataAccess;

namespace OBVATO.Core.CRM.DataObjects
{
  /// <summary>
  /// Dated price lists; built under a product, the lists of that product.
  /// </summary>
  public class PriceListCollection : BusinessObjectCollection<PriceList>
  {
    public PriceListCollection(Context context = null) :
      base(context)
    {
    }

    public PriceListCollection(BusinessObject parent, Enum parentIdAttribute = null, bool assignParentTracker = false, Context context = null) :
      base(parent, parentIdAttribute, assignParentTracker, context)
    {
    }

    /// <summary>
    /// Only rows not flagged deleted; under a product, its lists whatever parent attribute was
    /// given.
    /// </summary>
    protected override void AddDefaultWhere(QueryBuilder queryBuilder)
    {
      queryBuilder += "WHERE";
      queryBuilder += ColumnName(TrackingAttributes.Deleted) + "=" + queryBuilder.FormatParam(false, false);

      var product = Parent as Product;
      if( product != null )
      {
        queryBuilder += "AND " + ColumnName(PriceListAttributes.ProductId) + "=" + queryBuilder.FormatParam(product.Id, false);
      }
    }

    protected override void InitializeInstance(PriceList instance)
    {
      var product = Parent as Product;
      if( product != null )
      {
        instance.ProductRef = product;
      }
    }

    protected override IBusinessObjectCreator<PriceList> InstanceCreator
    {
      get
      {
        return PriceListCreator.Instance;
      }
    }

    internal override DataAccessBase CreateDAInstance()
    {
      return new DAPriceList(Context.Storage);
    }
  }

}
