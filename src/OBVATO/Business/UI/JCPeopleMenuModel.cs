/*
 * Builds the people menu's default screen: a list button on the left toolbar and two tiles with
 * gender and type counts, shown in a tiles control bound to this menu. The list button checks read
 * access to the main people feature at click time, shows an error and stops when access is
 * missing, and otherwise opens an actor view in the container.
 */
using System.Linq;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using System.Windows;
using OBVATO.Utilities;
using OBVATO.Core.Errors;

namespace OBVATO.Business.UI
{
    public class JCPeopleMenuModel : JCStandardMenuView
    {
        public JCPeopleMenuModel(OBVATO.Core.DataObjects.Context context, ContainerModel container)
            : base(BUIStrings.PeopleMenuTitle, new JCIcon("PersonsIcon"), context, container, 0)
        {
        }
        
        protected override System.Windows.FrameworkElement GetDefaultControl()
        {
            // Items are added without first clearing LeftToolbarItems or TilesViewItems.
            this.LeftToolbarItems.Add(new OBVATO.Core.UI.JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["ListButton"] as Style, new RelayCommand(x => 
                {
                    if (!Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.MainPeopleTab, BTFeaturePermission.Actions.Read, this.Context))
                    {
                        JCMsgBox.ShowError(UIStrings.InvalidReadRights, "");
                        return;
                    }
 
                    JCIndexedActorCollectionView view = null;
                    // Passes no criterion and ActorMenuType.All, where the gender tile's view
                    // passes a physical-actor criterion and ActorMenuType.PhysicalActor.
                    view = new JCIndexedActorCollectionView(null, this.Context, this.ContainerManager, false, ActorMenuType.All);
                    view.InitializeAsync(); 
                    ((OBVATO.Core.UI.JCCoreView)view).ContainerManager.SetContent(view.ControlView);

                }), UIStrings.MenuPeople, null));

            TilesViewItems.Add(new JCPeopleGenderSearchModel(Context, ContainerManager));
            TilesViewItems.Add(new JCPeopleTypeSearchModel(Context, ContainerManager));

            return new JCTilesControl { DataContext = this };
        }

        
    }
}
