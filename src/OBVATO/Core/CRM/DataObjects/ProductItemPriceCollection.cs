/*
 * Holds a collection of product item prices, filtered to one product item when the parent is a
 * ProductItem. ProductItemPriceCreator builds the instances and DAProductItemPrice handles storage
 * access. Only the constructor that takes a parent sorts the default view, by PriceEnumType
 * ascending.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;
using OBVATO.Core.DataAccess;
using OBVATO.Core.Storage;
using OBVATO.Core.CRM.DataAccess;

using TrackingAttributes = OBVATO.Core.DataObjects.TrackingAttributes;

namespace OBVATO.Core.CRM.DataObjects
{
  public class ProductItemPriceCollection : BusinessObjectCollection<ProductItemPrice>
  {
    /// <summary>
    /// Unlike the parent constructor, this one leaves the default view unsorted.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Disposer les objets avant la perte de leur étendue", Justification = "The context creation handles the reference")]
    public ProductItemPriceCollection(Context context = null) : 
      base(context)
    {
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Disposer les objets avant la perte de leur étendue", Justification = "The parent+child operations are handle in the base")]
    public ProductItemPriceCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null) : 
      base(parent, parentIdAttribute, assignParentTracker, context)
    {
      CurrentView.SortDescriptions.Clear();
      CurrentView.SortDescriptions.Add(new SortDescription("PriceEnumType", ListSortDirection.Ascending));
    }

    protected override QueryBuilder BuildDefaultLoadQuery()
    {
      var query = Context.Storage.CreateQueryBuilder();

      query += "SELECT *";
      query += "FROM " + TableName();
      query += "WHERE";
      query += ColumnName(TrackingAttributes.IsDeleted) + "=" + query.FormatParam(false);

      // Without a product item parent, the query returns every price row that is not deleted.
      var productItem = Parent as ProductItem;
      if (productItem != null)
      {
        query.Append("AND " + ColumnName(ProductItemPriceAttributes.ProductItemId) + "=" + query.FormatParam(productItem.Id));
      }

      return query;
    }

    protected override void InitializeInstance(ProductItemPrice instance)
    {
      var productItem = Parent as ProductItem;
      if (productItem != null)
      {
        // Each price created under a product item parent gets that item as its ProductItemRef.
        instance.ProductItemRef = productItem;
      }
    }

    protected override IBusinessObjectCreator<ProductItemPrice> InstanceCreator
    {
      get
      {
        return ProductItemPriceCreator.Instance;
      }
    }

    internal override DataAccessBase CreateDAInstance()
    {
      return new DAProductItemPrice(Context.Storage);
    }

    // non-ABC members follow

    public System.ComponentModel.ICollectionView CurrentView
    {
      get
      {
        // Returns the WPF default view shared by this collection, which is the same view the
        // parent constructor sorted.
        var view = CollectionViewSource.GetDefaultView(this);
        return view;
      }
    }

  }

}
