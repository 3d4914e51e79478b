/*
 * Singleton factory for price collections under a parent; it loads rows only when the parent is
 * already stored.
 */
using System.Windows;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM.DataObjects
{
  public class ProductItemPriceCollectionCreator : Singleton<ProductItemPriceCollectionCreator>, IBOCollectionCreator<ProductItemPriceCollection>
  {
    public ProductItemPriceCollection Create(BusinessObject parent, System.Enum parentIdAttribute, bool assignParentTracker, Context context = null, object parameter = null)
    {
      var collection = new ProductItemPriceCollection(parent, parentIdAttribute, assignParentTracker, context);
     
      // A new parent's collection starts empty and is not queried.
      if( !parent.IsNew )
      {
        collection.Load();
      }

      return collection;
    }
  }

}
