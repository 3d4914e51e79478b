using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM.DataObjects
{
  public class PriceListCreator : Singleton<PriceListCreator>, IBusinessObjectCreator<PriceList>
  {
    /// <summary>
    /// Loads the price list of this id; null when it does not load.
    /// </summary>
    public PriceList Create(int id, Context context = null)
    {
      var bo = new PriceList(id, context);

      if( bo.Load() != Status.Success )
        return null;

      return bo;
    }

    public PriceList Create(JCAttributeCollection attributes, Context context = null)
    {
      return new PriceList(attributes, context);
    }
  }

}
