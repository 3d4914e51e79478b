/*
 * Holds products, creating each one through ProductCreator and reading and writing them with a
 * DAProduct on the context's storage. Unlike plan items, a product gets no reference to a parent,
 * even when the collection is built with one.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.CRM.DataAccess;

namespace OBVATO.Core.CRM.DataObjects
{
  /// <summary>
  /// The products offered (crm.product).
  /// </summary>
  public class ProductCollection : BusinessObjectCollection<Product>
  {
    public ProductCollection(Context context = null) :
      base(context)
    {
    }

    public ProductCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null) :
      base(parent, parentIdAttribute, assignParentTracker, context)
    {
    }

    protected override void InitializeInstance(Product instance)
    {
      // Products stand alone.
    }

    protected override IBusinessObjectCreator<Product> InstanceCreator
    {
      get
      {
        return ProductCreator.Instance;
      }
    }

    internal override DataAccessBase CreateDAInstance()
    {
      return new DAProduct(Context.Storage);
    }
  }

}
