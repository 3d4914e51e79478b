/*
 * Menu entry for the matter report. OpenItem builds the report model once, with criteria that
 * exclude Complément matter types, before deferring to the base. GetDefaultControl returns the
 * access-denied control when the user lacks SECMNUMatter90. Otherwise it returns the report's
 * view, or the base default when the model has not been built yet.
 */
using System.Windows;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Core.DataObjects;

using OBVATO.Core.Filter;

namespace OBVATO.Business.UI
{
    public class JCDossierMenuModel : JCStandardMenuView
    {
        private MatterReportView m_Model;
        public JCDossierMenuModel(Context context, ContainerModel container) : base(
            BUIStrings.Matter90MenuTitle, new JCIcon("MatterMinuteBookIcon"), context, container, 0)
        {
        }

        public override void OpenItem(object parameter)
        {
            if (m_Model == null)
            {
                // Built once per menu instance; later calls reuse the same model rather than
                // reloading it.
                var criteria = BTMatter.BuildIndexedMatterExcludeTypeCriteria(null, Context, MatterTypeSystemIds.Complément);

                m_Model = new MatterReportView(criteria, false, base.Context, base.ContainerManager);
                m_Model.InitializeAsync();
            }

            base.OpenItem(parameter);
        }

        protected override FrameworkElement GetDefaultControl()
        {
            if (!PermissionManager.Instance.HasAccess((int)JCAccessPointCollection.MenuCode.SECMNUMatter90, 1, Context))
            {
                return new JCInvalidReadRightsControl();
            }

            // The permission check comes first, so a report model that was already built is never
            // shown to a user without access.
            if (m_Model != null)
            {
                return m_Model.ControlView;
            }

            return base.GetDefaultControl();
        }
    }
}
