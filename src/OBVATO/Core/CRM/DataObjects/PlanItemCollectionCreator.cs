using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.CRM.DataObjects
{
  public class PlanItemCollectionCreator : Singleton<PlanItemCollectionCreator>, IBOCollectionCreator<PlanItemCollection>
  {
    public PlanItemCollection Create(BusinessObject parent, System.Enum parentIdAttribute, bool assignParentTracker, Context context = null, object parameter = null)
    {
      var collection = new PlanItemCollection(parent, parentIdAttribute, assignParentTracker, context);

      // A new parent has no stored rows yet, so the collection starts empty.
      if( !parent.IsNew )
      {
        collection.Load();
      }

      return collection;
    }
  }

}
