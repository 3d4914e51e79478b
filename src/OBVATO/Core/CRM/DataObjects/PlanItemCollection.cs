/*
 * Holds the items of a plan and builds them through PlanItemCreator, loading and saving them with
 * a DAPlanItem on the context's storage. When the collection's parent is a Plan, each new item
 * gets a reference back to that plan.
 */
using System;

using OBVATO.Core.DataObjects;
using OBVATO.Core.DataAccess;
using OBVATO.Core.CRM.DataAccess;

namespace OBVATO.Core.CRM.DataObjects
{
  /// <summary>
  /// The lines of a plan, loaded by their PlanId under the plan.
  /// </summary>
  public class PlanItemCollection : BusinessObjectCollection<PlanItem>
  {
    public PlanItemCollection(Context context = null) :
      base(context)
    {
    }

    public PlanItemCollection(BusinessObject parent, Enum parentIdAttribute, bool assignParentTracker, Context context = null) :
      base(parent, parentIdAttribute, assignParentTracker, context)
    {
    }

    protected override void InitializeInstance(PlanItem instance)
    {
      // When Parent is null or is another kind of business object, PlanRef is left unset.
      var plan = Parent as Plan;
      if( plan != null )
      {
        instance.PlanRef = plan;
      }
    }

    protected override IBusinessObjectCreator<PlanItem> InstanceCreator
    {
      get
      {
        return PlanItemCreator.Instance;
      }
    }

    internal override DataAccessBase CreateDAInstance()
    {
      return new DAPlanItem(Context.Storage);
    }
  }

}
