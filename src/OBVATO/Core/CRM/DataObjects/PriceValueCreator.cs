using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM.DataObjects
{
  public class PriceValueCreator : Singleton<PriceValueCreator>, IBusinessObjectCreator<PriceValue>
  {
    /// <summary>
    /// Loads the price value of this id; null when it does not load.
    /// </summary>
    public PriceValue Create(int id, Context context = null)
    {
      var bo = new PriceValue(id, context);

      if( bo.Load() != Status.Success )
        return null;

      return bo;
    }

    public PriceValue Create(JCAttributeCollection attributes, Context context = null)
    {
      return new PriceValue(attributes, context);
    }
  }

}
