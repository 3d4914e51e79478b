/*
 * Tile menu entry "Forfait - Renouvellement" with the ForfaitIcon. Its default control loads every
 * plan and lists them in a PlanCollectionModel whose title matches the tile.
 */
using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.CRM;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.CRM.UI
{
  public class JCForfaitMenuModel:JCTileItemMenuModel
  {
    public JCForfaitMenuModel(Context context, JCContainerManager containerManager=null): base("Forfait - Renouvellement", context, containerManager) 
    {
      Icon = new JCIcon("ForfaitIcon");
    }

    protected override FrameworkElement GetDefaultControl()
    {
      var container = new PlanCollection(Context);
      // Load() gets no criterion here, unlike the matter menu, which filters on MatterId, so no
      // plan is left out.
      container.Load();
      var planCollectionModel = new PlanCollectionModel(container, Context, ContainerManager, false);
      planCollectionModel.Title = "Forfait - Renouvellement";

      return planCollectionModel.ControlView;
    }      
  }
}
