/*
 * Defines the finance panel tile menu entries, each setting a title, an icon and a command that
 * opens a modal dialog for one management task. Matter tiles hold a MatterModel and reload it
 * after their dialog closes so the panel shows the changed data; the external-matter tile also
 * requeries its linked matters to pick its icon. Gating comes either from rule ids passed to
 * NamedRelayCommand or, for the document-management tile, from two access flags read once in the
 * constructor that drive its commands and its width.
 */
using System;
using System.Linq;
using System.Windows;
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.DataContracts;

namespace OBVATO.Business.UI
{
    #region ChangeMatterNumberMenuView

    public class ChangeMatterNumberMenuView : JCTileItemMenuModel
    {
        public ChangeMatterNumberMenuView(MatterModel matter, JCContainerManager containerManager = null) : base(BUIStrings.ChangeNumberMatterTitle, matter.Context, containerManager)
        {
            m_Matter = matter;
            Icon = new JCIcon("ChangeMatterNumberIcon");
            // The command carries the modify-matter rule id, while its own can-execute predicate
            // always returns true.
            DoCommand = new NamedRelayCommand(BUIStrings.ChangeNumberMatterTitle, x =>
            {
                ExecuteChangeMatterNumber();
            },
            x => true, (int)BusinessRuleNodeId.ModifyMatterRuleId, (int)BusinessRuleNodeId.BusinessRulesFolderId);
        }

        /// <summary>
        /// ShowDialog blocks until the window closes, so the steps after it run whatever the
        /// dialog's outcome: the dialog model's Data is set to null, then the matter is reloaded so
        /// the panel shows the number as stored.
        /// </summary>
        private void ExecuteChangeMatterNumber()
        {
            var vm = new MatterChangeNumberModel(m_Matter.GetMatter());
            var view = new MatterChangeNumberView(vm);

            view.ShowDialog();
            vm.Data = null;
            m_Matter.Load();
        }

        private MatterModel m_Matter { get; set; }
    }

    #endregion ChangeMatterNumberMenuView

    #region JCExternalMatterMenuModel

    public class JCExternalMatterMenuModel : JCTileItemMenuModel
    {
        public JCExternalMatterMenuModel(MatterModel matter, JCContainerManager containerManager = null) : base(BUIStrings.ExternalMatterTitle, matter.Context, containerManager)
        {
            m_Matter = matter;
            // SetIcon runs its matter query here, so the icon reflects whether a linked matter
            // with no end date exists when the tile is built.
            SetIcon();
            DoCommand = new NamedRelayCommand(BUIStrings.ExternalMatterTitle, x =>
            {
                ExecuteExternalMatter();
            },
            x => true, (int)BusinessRuleNodeId.ModifyMatterRuleId, (int)BusinessRuleNodeId.BusinessRulesFolderId);
        }

        /// <summary>
        /// Looks for matters whose ClientId is this matter's Id and whose EndDate is null. With
        /// none found, a new Supplier-type matter is created for this id; otherwise the first id
        /// returned is opened for editing and any further ids are ignored.
        /// </summary>
        private void ExecuteExternalMatter()
        {
            var matters = new MatterCollection(Context);
            var criteria = new Criteria();
            criteria.Add(new Criterion(MatterEntity.Matter, MatterAttributes.ClientId, m_Matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MatterEntity.Matter, LifetimeAttributes.EndDate, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);

            var matterIds = matters.GetIds(StandardAttributes.Id, criteria);

            // No matter, create one
            if (matterIds.Count == 0)
            {
                MatterHelper.CreateExternalMatter(Context, m_Matter.Id, (int)MatterModel.MatterTypeAttributes.Supplier);
            }
            else
            {
                // Only one active account matter is expected
                MatterHelper.EditMatter(matterIds[0], Context);
            }

            // Reload and icon refresh follow either path, so a matter created here switches the
            // icon from MatterIcon to OpenMatterIcon.
            m_Matter.Load();
            SetIcon();
        }

        /// <summary>
        /// Uses the same two criteria as ExecuteExternalMatter but only counts matches; the two
        /// queries must stay in step or the icon could disagree with what the command opens.
        /// </summary>
        private void SetIcon()
        {
            var matters = new MatterCollection(Context);
            var criteria = new Criteria();
            criteria.Add(new Criterion(MatterEntity.Matter, MatterAttributes.ClientId, m_Matter.Id, Criterion.Operators.Equal), Criteria.LogicalOperartors.And);
            criteria.Add(new Criterion(MatterEntity.Matter, LifetimeAttributes.EndDate, null, Criterion.Operators.IsNull), Criteria.LogicalOperartors.And);

            if (matters.QueryCount(criteria) > 0)
            {
                Icon = new JCIcon("OpenMatterIcon");
            }
            else
            {
                Icon = new JCIcon("MatterIcon");
            }

        }

        private MatterModel m_Matter { get; set; }
    }

    #endregion JCExternalMatterMenuModel

    #region ExternalOutlayMenuModel

    public class ExternalOutlayMenuModel : JCTileItemMenuModel
    {
        public ExternalOutlayMenuModel(Context context, JCContainerManager containerManager = null) : base(BUIStrings.ExternalOutlaysManagement, context, containerManager)
        {
            Icon = new JCIcon("GestionDeboursExterneIcon");
            DoCommand = new RelayCommand(x =>
            {
                // No criteria are preset, and InitializeAsync is called before ShowDialog so
                // loading starts before the modal window blocks this call.
                var externalOutlayReportView = new ExternalOutlayReportView(presetCriteria: null, context: Context);
                externalOutlayReportView.InitializeAsync();
                externalOutlayReportView.ShowDialog();
            });
        }
    }

    #endregion ExternalOutlayMenuModel

    #region JCExcelTemplateMenuModel

    public class JCExcelTemplateMenuModel : JCTileItemMenuModel
    {
        public JCExcelTemplateMenuModel(Context context, JCContainerManager containerManager = null) : base(BUIStrings.ExcelTemplateManagement, context, containerManager)
        {
            Icon = new JCIcon("ExcelIcon");
            DoCommand = new RelayCommand(x => ManageExcelTemplates());
        }

        private void ManageExcelTemplates()
        {
            // CloseOnSelect is false so the template list stays open after a selection.
            var indexedExcelTemplatesView = new IndexedExcelTemplateCollectionView(presetCriteria: null, CloseOnSelect: false, context: Context);
            indexedExcelTemplatesView.InitializeAsync();
            indexedExcelTemplatesView.ShowDialog();
        }
    }

    #endregion JCExcelTemplateMenuModel

    #region JCManageJaltetroMenuModel

    public class JCManageJaltetroMenuModel : JCTileItemMenuModel
    {
        /// <summary>
        /// Lower and upper bounds applied to the span computed by TileWidthSpan.
        /// </summary>
        private const int c_MinTileWidthSpan = 6;
        private const int c_MaxTileWidthSpan = 9;
        private System.Windows.Input.ICommand m_ManageDefaultJaltetroFoldersCommand;
        private System.Windows.Input.ICommand m_ManageExternalJaltetroDocsCommand;

        public JCManageJaltetroMenuModel(Context context, JCContainerManager containerManager = null) : base(BUIStrings.GedTitle, context, containerManager)
        {
            // Both access flags are read once here; later permission changes are seen only if
            // these properties are set again.
            CanManageDefaultJaltetroFolders = PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.ManageDefaultJaltetroFolderNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context);
            CanManageExternalJaltetroDocs = PermissionManager.Instance.HasAccess((int)BusinessRuleNodeId.ManageExternalDocumentsNodeId, (int)BusinessRuleNodeId.BusinessRulesFolderId, Context);

            TileControl = new JCManageJaltetroTileControl()
            {
                DataContext = this
            };
        }

        /// <summary>
        /// Three span units per granted flag, clamped to the range 6 to 9. Both granted: 2 * 3 = 6;
        /// one granted: 3, raised to 6; none: 0, raised to 6.
        /// </summary>
        public int TileWidthSpan => Math.Min(Math.Max(new[] { CanManageDefaultJaltetroFolders, CanManageExternalJaltetroDocs }.Where(x => x).Count() * 3, c_MinTileWidthSpan), c_MaxTileWidthSpan);

        public bool CanManageDefaultJaltetroFolders { get; set; }
        /// <summary>
        /// Created on first read and then reused, so bindings always receive the same command
        /// instance; it can execute only while CanManageDefaultJaltetroFolders is true.
        /// </summary>
        public System.Windows.Input.ICommand ManageDefaultJaltetroFoldersCommand
        {
            get
            {
                if (m_ManageDefaultJaltetroFoldersCommand == null)
                {
                    m_ManageDefaultJaltetroFoldersCommand = new RelayCommand(ExecuteManageDefaultJaltetroFoldersCommand, CanExecuteManageDefaultJaltetroFoldersCommand);
                }
                return m_ManageDefaultJaltetroFoldersCommand;
            }
        }
        private bool CanExecuteManageDefaultJaltetroFoldersCommand(object obj)
        {
            return CanManageDefaultJaltetroFolders;
        }
        private void ExecuteManageDefaultJaltetroFoldersCommand(object obj)
        {
            // The flag is checked again because Execute can be invoked directly without consulting
            // CanExecute first.
            if (CanManageDefaultJaltetroFolders)
            {
                var jaltetroFolderCollectionView = new JaltetroFolderCollectionView(Context);
                // Root folders are requested before the modal dialog opens.
                jaltetroFolderCollectionView.CreateRootsAsync();
                jaltetroFolderCollectionView.ShowDialog();
            }
        }

        public bool CanManageExternalJaltetroDocs { get; set; }
        /// <summary>
        /// Same lazy, cached pattern as the default folders command, gated by
        /// CanManageExternalJaltetroDocs.
        /// </summary>
        public System.Windows.Input.ICommand ManageExternalJaltetroDocsCommand
        {
            get
            {
                if (m_ManageExternalJaltetroDocsCommand == null)
                {
                    m_ManageExternalJaltetroDocsCommand = new RelayCommand(ExecuteManageExternalJaltetroDocsCommand, CanManageExternalJaltetroDocsCommand);
                }
                return m_ManageExternalJaltetroDocsCommand;
            }
        }
        private bool CanManageExternalJaltetroDocsCommand(object obj)
        {
            return CanManageExternalJaltetroDocs;
        }
        private void ExecuteManageExternalJaltetroDocsCommand(object obj)
        {
            // Checked again for the same reason as in the default folders command, since Execute
            // does not depend on CanExecute having been called.
            if (CanManageExternalJaltetroDocs)
            {
                var externalJaltetroDocReportView = new ExternalJaltetroDocReportView(presetCriteria: null, context: Context);
                externalJaltetroDocReportView.InitializeAsync();
                externalJaltetroDocReportView.ShowDialog();
            }
        }
    }

    #endregion JCManageJaltetroMenuModel

    #region JCGestionsIdNumberDescriptorMenuModel

    public class JCGestionsIdNumberDescriptorMenuModel : JCTileItemMenuModel
    {
        public JCGestionsIdNumberDescriptorMenuModel(Context context, JCContainerManager containerManager = null) : base(BUIStrings.GestionIdNumberDescriptorMenuTitle, context, containerManager)
        {
            Icon = new JCIcon("IdNumberListIcon");
            // No can-execute predicate is passed, so the only gating supplied here is the
            // identification-number descriptor rule id.
            DoCommand = new NamedRelayCommand(BUIStrings.GestionIdNumberDescriptorMenuTitle, x =>
            {
                var view = new JCIdNumberGroupCollectionView(new IdNumberGroupCollectionModel(Context));
                view.ShowDialog();
            }, null, (int)BusinessRuleNodeId.ManageIdentificationNumberDescriptorsRuleId, (int)BusinessRuleNodeId.BusinessRulesFolderId);
        }
    }

    #endregion JCGestionsIdNumberDescriptorMenuModel
}
