using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM.DataObjects
{
  public class PlanItemCreator : Singleton<PlanItemCreator>, IBusinessObjectCreator<PlanItem>
  {
    /// <summary>
    /// Loads the plan line of this id; null when it does not load.
    /// </summary>
    public PlanItem Create(int id, Context context = null)
    {
      var bo = new PlanItem(id, context);

      if( bo.Load() != Status.Success )
        return null;

      return bo;
    }

    public PlanItem Create(JCAttributeCollection attributes, Context context = null)
    {
      return new PlanItem(attributes, context);
    }
  }

}
