/*
 * Menu view named "Forfait" that belongs to one matter. Building its default control loads only
 * the plans whose MatterId equals that matter's Id, then shows them in a PlanCollectionModel that
 * holds a reference back to the matter.
 */
using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.CRM;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;

namespace OBVATO.CRM.UI
{
  public class JCForfaitMatterMenuModel: JCStandardMenuView
  {    
    public JCForfaitMatterMenuModel(MatterModel matter, Context context, ContainerModel container) : base("Forfait", new JCIcon("ForfaitIcon"), context, container, 0) 
    {
      this.Matter = matter;
    }

    public MatterModel Matter { get; set; }

    protected override FrameworkElement GetDefaultControl()
    {
      var plans = new PlanCollection(Context);
      // The Id is compared as a string with the Equal operator, and Matter is read here before any
      // check, so it must already be set when the control is built.
      var criterion = new Criterion(CRMEntity.Plan, PlanAttributes.MatterId, Matter.Id.ToString(), Criterion.Operators.Equal, null);
      plans.Load(criterion, 0u, 0u);

      var model = new PlanCollectionModel(plans, Context, ContainerManager, true);
      model.CurrentMatterRef = Matter.GetMatter();

      return model.ControlView;
    }
  }
}
