/*
 * Holds a bindable collection of product items that loads either a product's top-level items or
 * one item's child items, depending on its parent. BuildDefaultLoadQuery picks the filter from the
 * parent's type. InitializeInstance sets the matching references on each new item.
 * ProductItemCreator builds the items and DAProductItem handles storage access. Every constructor
 * ends up sorting the default view by BaseCode ascending.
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
  public class ProductItemCollection : BusinessObjectCollection<ProductItem>
  {
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Disposer les objets avant la perte de leur étendue", Justification = "The context creation handles the reference")]
    public ProductItemCollection(Context context = null) : 
      base(context)
    {

      // The sort descriptions are cleared first so the default view holds only the BaseCode sort.
      CurrentView.SortDescriptions.Clear();
      CurrentView.SortDescriptions.Add(new SortDescription("BaseCode", ListSortDirection.Ascending));
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Reliability", "CA2000:Disposer les objets avant la perte de leur étendue", Justification = "The parent+child operations are handle in the base")]
    public ProductItemCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null) : 
      base(parent, parentIdAttribute, assignParentTracker, context)
    {
      CurrentView.SortDescriptions.Clear();
      CurrentView.SortDescriptions.Add(new SortDescription("BaseCode", ListSortDirection.Ascending));
    }

    /// <summary>
    /// The items of a product (not attached to its tracker), in the product's context.
    /// </summary>
    public ProductItemCollection(Product product) :
      this(product, ProductItemAttributes.ProductId, false, product?.Context)
    {
    }

    protected override QueryBuilder BuildDefaultLoadQuery()
    {
      var query = Context.Storage.CreateQueryBuilder();

      query += "SELECT *";
      query += "FROM " + TableName();
      query += "WHERE";
      // Soft-deleted rows are always excluded; the parent filters below are added after this
      // condition.
      query += ColumnName(TrackingAttributes.IsDeleted) + "=" + query.FormatParam(false);

      var product = Parent as Product;
      if( product != null )
      {
        query.Append("AND " + ColumnName(ProductItemAttributes.ProductId) + "=" + query.FormatParam(product.Id));
        // Items with parent_id 0 are top level, so a product parent loads its direct items but not
        // their children.
        query.Append("AND " + ColumnName(ProductItemAttributes.ProductItemParentId) + "=" + query.FormatParam(0));
      }
      else
      {
        // An item parent loads its child items. A parent of any other type, or no parent, applies
        // only the deleted filter, so every item that is not deleted is loaded.
        var productItem = Parent as ProductItem;
        if (productItem != null)
        {
          query.Append("AND " + ColumnName(ProductItemAttributes.ProductItemParentId) + "=" + query.FormatParam(productItem.Id));
        }
      }

      return query;
    }

    protected override void InitializeInstance(ProductItem instance)
    {
      var product = Parent as Product;
      if( product != null )
      {
        instance.ProductRef = product as Product;
      }
      else
      {
        var productItem = Parent as ProductItem;
        if( productItem != null )
        {
          instance.ParentRef = productItem;
          // ParentRef has to be set first because the product reference is read from it, so a
          // child item shares its parent's product.
          instance.ProductRef = instance.ParentRef.ProductRef;
        }
      }
    }

    protected override IBusinessObjectCreator<ProductItem> InstanceCreator
    {
      get
      {
        return ProductItemCreator.Instance;
      }
    }

    internal override DataAccessBase CreateDAInstance()
    {
      return new DAProductItem(Context.Storage);
    }

    // non-ABC members follow

    public ProductItem CurrentItem
    {
      get { return CurrentView.CurrentItem as ProductItem; }
    }

    public System.ComponentModel.ICollectionView CurrentView
    {
      get
      {
        // WPF keeps one default view per collection, so CurrentItem and the constructor sorts act
        // on the same view.
        var view = CollectionViewSource.GetDefaultView(this);
        return view;
      }
    }


    public ProductItem FirstItem
    {
      // Reads index 0 with no check, so the collection must hold at least one item.
      get { return Items[0]; }
    }

  }

}
