using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM.DataObjects
{
  public class ProductCreator : Singleton<ProductCreator>, IBusinessObjectCreator<Product>
  {
    /// <summary>
    /// Loads the product of this id; null when it does not load.
    /// </summary>
    public Product Create(int id, Context context = null)
    {
      var bo = new Product(id, context);

      if( bo.Load() != Status.Success )
        return null;

      return bo;
    }

    public Product Create(JCAttributeCollection attributes, Context context = null)
    {
      return new Product(attributes, context);
    }
  }

}
