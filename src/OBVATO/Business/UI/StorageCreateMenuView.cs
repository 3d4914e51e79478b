/*
 * Presents a tile menu for picking an existing person, matter or activity, and shows each tile
 * only when its feature permission grants display. ShowDialog rebuilds the tiles on every call.
 * With exactly one tile it runs that tile at once; otherwise it shows the tiles in a modal dialog.
 * A tile opens the matching selection view, stores the chosen object in CreatedObject and closes
 * the container, and ShowDialog reports whether anything was chosen.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Windows;
using System.Windows.Input;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class StorageCreateMenuView : JCCreateMenu
    {
        /// <summary>
        /// Passed unchanged to every selection view that a tile opens.
        /// </summary>
        private bool m_CloseOnSelection;

        public StorageCreateMenuView(OBVATO.Core.DataObjects.Context context, bool closeOnSelection) : base(context)
        {
            m_CloseOnSelection = closeOnSelection;
            DoCommand = new RelayCommand(x => { ShowDialog(); });
            
            // Set once here, so every CloseContainer call made from a tile command runs with this
            // setting on the container manager.
            ContainerManager.CanCloseParentWindow = true;
        }

        public bool ShowDialog()
        {
            // Clearing first keeps a result from an earlier call from being reported by this one.
            CreatedObject = null;
            // Tiles are rebuilt on every call, so permission checks are evaluated again each time
            // the menu opens.
            TilesViewItems.Clear();
            

            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.PeopleCRUDFeature, OBVATO.Core.BusinessTools.ObjectAction.Display, Context))
            {
                var tileItem = new JCTileItemModel();
                tileItem.TileControl = new JCPhysicalActorTileControl();
                tileItem.DoCommand = new RelayCommand(rc =>
                {
                    JCIndexedActorCollectionView collectionView = new JCIndexedActorCollectionView(null, Context, null, m_CloseOnSelection, ActorMenuType.All);
                    collectionView.InitializeAsync();
                    // Only a confirmed selection is stored and closes the menu. The selection view
                    // is detached whether or not the user confirmed.
                    if (collectionView.ShowDialog())
                    {
                        CreatedObject = collectionView.GetSelectedActor();
                        ContainerManager.CloseContainer(true);
                    }
                    collectionView.DetachCollection();
                    collectionView = null;
                });
                TilesViewItems.Add(tileItem);
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.MatterCRUDFeature, OBVATO.Core.BusinessTools.ObjectAction.Display, Context))
            {
                var tileItem = new JCTileItemModel();
                tileItem.TileControl = new JCMatterTileControl();
                tileItem.DoCommand = new RelayCommand(rc =>
                {
                    // A null criterion is passed, so this picker is not narrowed to particular
                    // matters here.
                    MatterReportView matterReportview = new MatterReportView(null, m_CloseOnSelection, Context, null);
                    matterReportview.InitializeAsync();
                    if (matterReportview.ShowDialog())
                    {
                        CreatedObject = matterReportview.GetSelectedMatter();
                        ContainerManager.CloseContainer(true);
                    }
                    matterReportview.DetachCollection();
                    matterReportview = null;
                });
                TilesViewItems.Add(tileItem);
            }

            if (Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.ActivitiesCRUDFeature, OBVATO.Core.BusinessTools.ObjectAction.Display, Context))
            {
                var tileItem = new JCTileItemModel();
                tileItem.Name = OBVATO.Core.CoreStrings.ActivityClassTypeName;
                tileItem.IconStyle = Singleton<JCCoreResource>.Instance.Dictionary["ReminderIcon"] as Style;
                tileItem.TileControl = new JCStandardTemplateTileControl() { DataContext = tileItem };
                tileItem.DoCommand = new RelayCommand(rc =>
                {
                    // Null matter ids are passed, unlike the multi-matter view, which supplies its
                    // allowed ids.
                    ActivityReportView activityReport = new ActivityReportView(null, Context, null, m_CloseOnSelection, null);
                    activityReport.Title = activityReport.GetDefaultTitle();
                    activityReport.InitializeAsync();
                    if (activityReport.ShowDialog())
                    {
                        CreatedObject = activityReport.GetSelectedActivity();
                        ContainerManager.CloseContainer(true);
                    }
                    activityReport.DetachCollection();
                    activityReport = null;
                });
                TilesViewItems.Add(tileItem);
            }

            // With exactly one permitted tile, the menu is skipped and that tile's command runs
            // directly. With zero tiles, the else branch still shows an empty dialog.
            if (TilesViewItems.Count == 1)
            {
                ((TilesViewItems[0] as IJCTileItem).DoCommand as ICommand).Execute(null);
            }
            else
            {
                JCDialog window = new JCDialog
                {
                    JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["MatterIcon"] as Style,
                    SizeToContent = SizeToContent.WidthAndHeight
                };
                // The dialog uses this menu as its model, and CreatedObject is read only after
                // this call returns.
                ContainerManager.ShowModal(window, "Type de storage", ControlView, this);
            }

            // True only when a tile command stored a non-null selection during this call.
            return CreatedObject != null;
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCTemplateTilesControl { DataContext = this };
        }
    }
}
