using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.CRM.DataAccess;

namespace OBVATO.Core.CRM.DataObjects
{
  /// <summary>
  /// Plans of client files (crm.plan).
  /// </summary>
  public class PlanCollection : BusinessObjectCollection<Plan>
  {
    public PlanCollection(Context context = null) :
      base(context)
    {
    }

    public PlanCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null) :
      base(parent, parentIdAttribute, assignParentTracker, context)
    {
    }

    protected override void InitializeInstance(Plan instance)
    {
      // A plan belongs to a client file, not to a parent object of the collection.
    }

    protected override IBusinessObjectCreator<Plan> InstanceCreator
    {
      get
      {
        return PlanCreator.Instance;
      }
    }

    internal override DataAccessBase CreateDAInstance()
    {
      return new DAPlan(Context.Storage);
    }
  }

}
