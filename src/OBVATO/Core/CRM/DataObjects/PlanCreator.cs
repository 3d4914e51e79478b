using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM.DataObjects
{
  public class PlanCreator : Singleton<PlanCreator>, IBusinessObjectCreator<Plan>
  {
    /// <summary>
    /// Loads the plan of this id; null when it does not load.
    /// </summary>
    public Plan Create(int id, Context context = null)
    {
      var bo = new Plan(id, context);

      if( bo.Load() != Status.Success )
        return null;

      return bo;
    }

    public Plan Create(JCAttributeCollection attributes, Context context = null)
    {
      return new Plan(attributes, context);
    }
  }

}
