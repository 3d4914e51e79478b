/*
 * Shows a tile menu for choosing which financial document to create, either from a ValriRio tile
 * or from a report template tile. Choosing the template tile loads report templates, either all of
 * them or only the one whose SystemId equals UniqueReportId. The user picks one in a search view,
 * the pick is recorded as CreatedObject, and then the menu closes. ShowDialog rebuilds the tiles
 * on every call and reports success when a created object was recorded.
 */
using OBVATO.Core.Properties;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Controls;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Business.UI.Model.Ledger;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;

namespace OBVATO.Business.UI
{
    public partial class CreateFinancialTemplateDocumentMenu : JCCreateMenu
    {
        private Context m_Context;
        /// <summary>
        /// When set, limits the template list to the single template with this SystemId; null loads
        /// all templates.
        /// </summary>
        private int? m_UniqueReportId;

        public CreateFinancialTemplateDocumentMenu(Context context, int? uniqueReportId = null)
            : base(context)
        {
            m_Context = context;
            // The create button binds to DoCommand, so clicking it runs ShowDialog.
            DoCommand = new RelayCommand((x) => { ShowDialog(); });
            ContainerManager.CanCloseParentWindow = true;
            UniqueReportId = uniqueReportId;
        }

        public bool ShowDialog()
        {
            // Cleared first so that a selection from an earlier call cannot make this call report
            // success. The tiles are cleared and rebuilt so that repeated calls do not add
            // duplicates.
            base.CreatedObject = null;
            TilesViewItems.Clear();

            JCTileItemModel item1 = new JCTileItemModel();
            item1.TileControl = new JCValriRioTileControl();
            item1.DoCommand = new RelayCommand(ValriRioTileControl_DoCommand);
            TilesViewItems.Add(item1);

            JCTileItemModel item2 = new JCTileItemModel();
            item2.TileControl = new JCReportTemplateTileControl();
            item2.DoCommand = new RelayCommand((rc) =>
            {
                ReportTemplateCollection reportCollection = new ReportTemplateCollection(Context);
                if (UniqueReportId != null)
                {
                    reportCollection.Load(new Criterion(DocGeneratorEntity.ReportTemplate, ReportTemplateAttributes.SystemId, UniqueReportId));
                }
                else
                {
                    reportCollection.Load();
                }

                OBVATO.Business.UI.Model.Ledger.ReportTemplateCollectionView view = new OBVATO.Business.UI.Model.Ledger.ReportTemplateCollectionView(reportCollection, Context);
                view.InitializeFind();
                // CreatedObject is set only when the search view is accepted. Cancelling leaves it
                // null, so ShowDialog returns false unless CreatedObjects is set.
                if (view.ShowDialog())
                {
                    Object val = view.SelectedItem;
                    base.CreatedObject = val;
                }
                // Très important il ne faut pas afficher la vue SYSTEM_DEFAULT de la recherche,
                // mais il faut plutôt fermer la fenêtre du Choix des type de documents financier à créer (ValriRio ou modèle d’impression)...
                ContainerManager.CloseContainer(true);
            });
            TilesViewItems.Add(item2);
            
            // With a single tile, its command runs at once without showing the menu; otherwise the
            // tile menu is shown modally.
            if (TilesViewItems.Count == 1)
            {
                (TilesViewItems[0] as IJCTileItem).DoCommand.Execute(null);
            }
            else
            {
                ContainerManager.ShowModal(new JCDialog() { JCIconPath = JCCoreResource.Instance.Dictionary["DocumentsIcon"] as System.Windows.Style, SizeToContent = SizeToContent.WidthAndHeight }, "Sélection de documents", ControlView, this);
            }
            // Success counts either a single created object or a collection of created objects
            // from the base menu.
            return base.CreatedObject != null || base.CreatedObjects != null;
        }

        protected override FrameworkElement GetCreateButtonControl()
        {
            FrameworkElement element = new JCButton();
            element.ToolTip = UIStrings.ToolTipCreateActor;
            // Binds by name to DoCommand on the button's data context.
            element.SetBinding(JCButton.CommandProperty, new System.Windows.Data.Binding("DoCommand"));
            element.Style = JCCoreControl.ResourceDictionary["AddButton"] as Style;
            return element;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCTemplateTilesControl() { DataContext = this };
        }

        public int? UniqueReportId
        {
            get { return m_UniqueReportId; }
            set
            {
                // Notifies only on a real change, so setting the same id again raises no event.
                if (m_UniqueReportId != value)
                {
                    m_UniqueReportId = value;
                    NotifyPropertyChanged("UniqueReportId");
                }
            }
        }
    }

}
