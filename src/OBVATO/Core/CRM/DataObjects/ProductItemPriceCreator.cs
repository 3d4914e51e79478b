/*
 * Singleton factory that creates a ProductItemPrice either by loading it by id or from a given
 * attribute set.
 */
using System.Windows;

using OBVATO.Core.DataObjects;
using OBVATO.Core.CRM.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM.DataObjects
{
  public class ProductItemPriceCreator : Singleton<ProductItemPriceCreator>, IBusinessObjectCreator<ProductItemPrice>
  {
    public ProductItemPrice Create(int id, Context context = null)
    {
      var bo = new ProductItemPrice(id, context);

      // Any status other than Success returns null instead of the unloaded object.
      if( bo.Load() != Status.Success )
        return null;

      return bo;
    }

    public ProductItemPrice Create(JCAttributeCollection attributes, Context context = null)
    {
      // Builds the object from the attributes as given, with no storage load.
      return new ProductItemPrice(attributes  , context);
    }
  }

}
