/*
 * Builds the "Forfait - Produit" tile menu entry. Its default control loads the whole product
 * collection with a plain Load() and shows it through a ProductCollectionModel tied to the menu's
 * container manager.
 */
using System.Windows;
using OBVATO.Core.CRM;
using OBVATO.Core.CRM.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.CRM.UI
{
  public class JCForfaitAdminMenuModel:JCTileItemMenuModel
  {
    public JCForfaitAdminMenuModel(Context context, JCContainerManager containerManager = null): base("Forfait - Produit", context, containerManager) 
    {
    }

    protected override FrameworkElement GetDefaultControl()
    {
      var plans = new ProductCollection(Context);
      plans.Load();
      var model = new ProductCollectionModel(plans, Context, ContainerManager, false);
      model.Title = "Forfait - Produit";

      return model.ControlView;
    }
  }
}
