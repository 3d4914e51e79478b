/*
 * Dashboard menu whose default view is a tile control bound to itself. It adds two people-search
 * tiles, one by type and one by gender, with no permission check. Every call to GetDefaultControl
 * appends both tiles to the list again.
 */
using System.Windows;
using OBVATO.Core.DataObjects;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
    public class JCDashboardMenuModel : JCStandardMenuView
    {
        public JCDashboardMenuModel(Context context, ContainerModel container) : base(BUIStrings.DashboardMenuTitle, new JCIcon("DashboardIcon"), context, container, 0)
        {
        }

        protected override FrameworkElement GetDefaultControl()
        {
            base.TilesViewItems.Add(new JCPeopleTypeSearchModel(base.Context, base.ContainerManager));
            base.TilesViewItems.Add(new JCPeopleGenderSearchModel(base.Context, base.ContainerManager));

            JCTilesControl desktop = new JCTilesControl
            {
                DataContext = this
            };

            return desktop;
        }
    }

}
