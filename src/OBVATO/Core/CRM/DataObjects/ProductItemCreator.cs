/*
 * Singleton factory that creates a ProductItem either by loading it by id or from a given
 * attribute set.
 */
using System.Windows;

using OBVATO.Core.DataObjects;
using OBVATO.Core.CRM.DataAccess;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM.DataObjects
{
  public class ProductItemCreator : Singleton<ProductItemCreator>, IBusinessObjectCreator<ProductItem>
  {
    public ProductItem Create(int id, Context context = null)
    {
      var bo = new ProductItem(id, context);

      // Any status other than Success returns null, so callers must check the result.
      if( bo.Load() != Status.Success )
        return null;

      return bo;
    }

    public ProductItem Create(JCAttributeCollection attributes, Context context = null)
    {
      return new ProductItem(attributes, context);
    }
  }

}
