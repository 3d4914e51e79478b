/*
 * Backs a menu tile with three management actions, one each for activity definitions, activity
 * code mappings and external outlays. Each right is evaluated once in the constructor and stored
 * in a plain flag, which then drives the matching command's CanExecute. It also drives the check
 * repeated inside that command's Execute and the tile's width. Each command is a RelayCommand
 * created on first read and reused afterward. Two actions start a report view's initialization and
 * show it as a dialog, while the mappings action first loads its collection and shows the view
 * only on a successful load.
 */
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Tile for activity definitions, activity code mappings and external outlays, each gated by
    /// its own edit right.
    /// </summary>
    public class JCManageActivityMenuModel : JCTileItemMenuModel
    {
        #region const
        /// <summary>
        /// Same clamp as the other tiles: 3 units per enabled action, bounded to 6..9.
        /// </summary>
        const int c_MinTileWidthSpan = 6;
        /// <summary>
        /// Three actions at 3 units each reach exactly 9, so the upper bound never cuts the width
        /// here. No rights at all gives 0, which is raised to 6.
        /// </summary>
        const int c_MaxTileWidthSpan = 9;
        #endregion
        #region variables
        /// <summary>
        /// All three rights are checked against the write action.
        /// </summary>
        private const int c_EditRight = BTFeaturePermission.Actions.Write;
        /// <summary>
        /// Each flag stays false unless the constructor's permission check sets it.
        /// </summary>
        private bool m_CanManageActivityDefinitions = false;
        private bool m_CanManageActivityCodeMappings = false;
        private bool m_CanManageExternalOutlays = false;
        private ICommand m_ManageActivityDefinitionsCommand;
        private ICommand m_ManageActivityCodeMappingsCommand;
        private ICommand m_ManageExternalOutlaysCommand;
        #endregion
        #region constructor
        public JCManageActivityMenuModel(Context context, JCContainerManager containerManager = null) :
            base(BUIStrings.TemplateManagementTitle, context, containerManager)
        {
            // Rights are evaluated once at construction; the properties are not refreshed
            // afterwards.
            this.CanManageActivityDefinitions = Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(ActivityDefinition), c_EditRight, Context);
            this.CanManageActivityCodeMappings = Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(ActivityCodeMapping), c_EditRight, Context);
            this.CanManageExternalOutlays = Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(ExternalOutlay), c_EditRight, Context);
            // The setters raise no change notification, so the flags are set before the control is
            // created with this model as its DataContext.
            TileControl = new JCManageActivityTileControl
            {
                DataContext = this
            };
        }
        #endregion
        #region accessors

        /// <summary>
        /// Example: only code mappings allowed gives 3, raised to 6; all three give 9.
        /// </summary>
        public int TileWidthSpan => Math.Min(Math.Max(new bool[] { this.CanManageActivityDefinitions, this.CanManageActivityCodeMappings, this.CanManageExternalOutlays }.Count(x => x) * 3, c_MinTileWidthSpan), c_MaxTileWidthSpan);
        public Boolean CanManageActivityDefinitions
        {
            get
            {
                return this.m_CanManageActivityDefinitions;
            }
            set
            {
                this.m_CanManageActivityDefinitions = value;
            }
        }
        public ICommand ManageActivityDefinitionsCommand
        {
            get
            {
                if (this.m_ManageActivityDefinitionsCommand == null)
                {
                    // The command is created once on first read; later reads return the same
                    // instance.
                    this.m_ManageActivityDefinitionsCommand = new RelayCommand(this.ExecuteManageActivityDefinitionsCommand, this.CanExecuteManageActivityDefinitionsCommand);
                }

                return this.m_ManageActivityDefinitionsCommand;
            }
        }
        bool CanExecuteManageActivityDefinitionsCommand(object obj)
        {
            return this.CanManageActivityDefinitions;
        }
        /// <summary>
        /// The right is checked again since the command may be invoked without CanExecute being
        /// consulted.
        /// </summary>
        void ExecuteManageActivityDefinitionsCommand(object obj)
        {
            if (this.CanManageActivityDefinitions)
            {
                // InitializeAsync is called, without being awaited, before ShowDialog blocks on
                // the dialog.
                ActivityDefinitionReportView view = new ActivityDefinitionReportView(null, Context, null, false);
                view.InitializeAsync();
                view.ShowDialog();
            }
        }

        public Boolean CanManageActivityCodeMappings
        {
            get
            {
                return this.m_CanManageActivityCodeMappings;
            }
            set
            {
                this.m_CanManageActivityCodeMappings = value;
            }
        }
        public ICommand ManageActivityCodeMappingsCommand
        {
            get
            {
                if (this.m_ManageActivityCodeMappingsCommand == null)
                {
                    // The CanExecute method here is CanManageActivityCodeMappingsCommand, and it
                    // reads the same flag that Execute re-checks.
                    this.m_ManageActivityCodeMappingsCommand = new RelayCommand(this.ExecuteManageActivityCodeMappingsCommand, this.CanManageActivityCodeMappingsCommand);
                }

                return this.m_ManageActivityCodeMappingsCommand;
            }
        }
        bool CanManageActivityCodeMappingsCommand(object obj)
        {
            return this.CanManageActivityCodeMappings;
        }
        /// <summary>
        /// The dialog opens only when the mappings load with Status.Ok; on any other status nothing
        /// is shown.
        /// </summary>
        void ExecuteManageActivityCodeMappingsCommand(object obj)
        {
            if (this.CanManageActivityCodeMappings)
            {
                ActivityCodeMappingCollection mappings = new ActivityCodeMappingCollection(Context);
                // The mappings are loaded before the view is built, and the view receives the
                // loaded collection.
                if (mappings.Load() == Status.Ok)
                {
                    ActivityCodeMappingCollectionView mappingView = new ActivityCodeMappingCollectionView(mappings, false, Context, null);
                    mappingView.ShowDialog(null);
                }
            }
        }

        public Boolean CanManageExternalOutlays
        {
            get
            {
                return this.m_CanManageExternalOutlays;
            }
            set
            {
                this.m_CanManageExternalOutlays = value;
            }
        }
        public ICommand ManageExternalOutlaysCommand
        {
            get
            {
                if (m_ManageExternalOutlaysCommand == null)
                {
                    // Created lazily on first read, like the other two commands.
                    m_ManageExternalOutlaysCommand = new RelayCommand(ExecuteManageExternalOutlaysCommand, CanManageExternalOutlaysCommand);
                }

                return m_ManageExternalOutlaysCommand;
            }
        }
        bool CanManageExternalOutlaysCommand(object obj)
        {
            return this.CanManageExternalOutlays;
        }
        /// <summary>
        /// Opens the outlay report; the right is checked again before the dialog is built.
        /// </summary>
        void ExecuteManageExternalOutlaysCommand(object obj)
        {
            if (this.CanManageExternalOutlays)
            {
                // Like the definitions view, initialization is started and then the dialog is
                // shown.
                ExternalOutlayReportView view = new ExternalOutlayReportView(null, Context, null);
                view.InitializeAsync();
                view.ShowDialog();
            }
        }
        #endregion
    }
}
