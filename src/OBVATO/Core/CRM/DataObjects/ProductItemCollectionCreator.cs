/*
 * Singleton factory that builds a product item collection for a parent and loads it only when the
 * parent is already stored.
 */
using System.Windows;

using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM.DataObjects
{
  public class ProductItemCollectionCreator : Singleton<ProductItemCollectionCreator>, IBOCollectionCreator<ProductItemCollection>
  {
    public ProductItemCollection Create(BusinessObject parent, System.Enum parentIdAttribute, bool assignParentTracker, Context context = null, object parameter = null)
    {
      var collection = new ProductItemCollection(parent, parentIdAttribute, assignParentTracker, context);
     
      // A new parent's collection starts empty and is not queried.
      if( !parent.IsNew )
      {
        collection.Load();
      }

      return collection;
    }
  }

}
