/*
 * Backs a menu tile with up to five template management actions: Excel, Word, planning, financial
 * and publishing. Rights are evaluated once in the constructor into flags that gate each lazily
 * created RelayCommand and are re-checked when it executes. The flags also set the tile's width.
 * Excel, planning and publishing open dialogs, and Word delegates to JDocHelper. Financial
 * templates are shown as the container's content instead of in a dialog. The financial view is
 * kept in a field so that its collection can be detached both when the action runs again and when
 * the container closes through a handler registered at most once.
 */
using OBVATO.Business.UI.ValriRio;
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
    /// Tile for Excel, Word, planning, financial and publishing templates; it can show up to five
    /// actions, so it may grow wider than the other tiles.
    /// </summary>
    public class JCManageTemplateMenuModel : JCTileItemMenuModel
    {
        #region const
        /// <summary>
        /// With no rights the count gives 0, which is raised to this minimum of 6.
        /// </summary>
        const int c_MinTileWidthSpan = 6;
        /// <summary>
        /// Upper bound 12 allows four actions at 3 units each; a fifth does not widen it further.
        /// </summary>
        const int c_MaxTileWidthSpan = 12;
        #endregion
        #region variables
        /// <summary>
        /// All five checks use the write action.
        /// </summary>
        private const int c_EditRight = BTFeaturePermission.Actions.Write;
        private bool m_CanManageExcelTemplate = false;
        private bool m_CanManageWordTemplate = false;
        private bool m_CanManagePlanningTemplate = false;
        private bool m_CanManageFinancialTemplate = false;
        private bool m_CanManagePublishTemplate = false;
        private ICommand m_ManageExcelTemplateCommand;
        private ICommand m_ManageWordTemplateCommand;
        private ICommand m_ManagePlanningTemplateCommand;
        private ICommand m_ManageFinancialTemplateCommand;
        /// <summary>
        /// The only view kept in a field, holding the most recent financial template view so that
        /// it can be detached later.
        /// </summary>
        private FinancialTemplateCollectionView m_templatesView;
        private ICommand m_ManagePublishTemplateCommand;
        #endregion
        #region constructor
        public JCManageTemplateMenuModel(Context context, JCContainerManager containerManager = null) :
            base(BUIStrings.TemplateManagementTitle, context, containerManager)
        {
            this.CanManageExcelTemplate = Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(OBVATO.Core.DocGenerator.DataObjects.ExcelTemplate), c_EditRight, Context);
            // Unlike the other four, the Word right comes from HasAccess on a feature id rather
            // than from CouldHaveAccess on a type.
            this.CanManageWordTemplate = Singleton<PermissionManager>.Instance.HasAccess(OBVATO.Classes.FeatureIds.AdminValriRioTemplateFeature, c_EditRight, Context);
            this.CanManageFinancialTemplate = Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(FinancialTemplate), c_EditRight, Context);
            this.CanManagePlanningTemplate = Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(TimetableTemplate), c_EditRight, Context);
            // The publishing action is gated by the right on JBoxFileDefinition, the entity behind
            // the file definitions it opens.
            this.CanManagePublishTemplate = Singleton<PermissionManager>.Instance.CouldHaveAccess(typeof(FileDefinition), c_EditRight, Context);
            // The setters raise no change notification, so all flags are set before the control
            // binds to this model.
            TileControl = new JCManageTemplateTileControl
            {
                DataContext = this
            };
        }
        #endregion
        #region accessors
        /// <summary>
        /// Example: five rights give 15, clamped to 12; one right gives 3, raised to 6.
        /// </summary>
        public int TileWidthSpan => Math.Min(Math.Max(new bool[] { this.CanManageExcelTemplate, this.CanManageWordTemplate, this.CanManageFinancialTemplate, this.CanManagePlanningTemplate, this.CanManagePublishTemplate }.Count(x => x) * 3, c_MinTileWidthSpan), c_MaxTileWidthSpan);
        public Boolean CanManageExcelTemplate
        {
            get
            {
                return this.m_CanManageExcelTemplate;
            }
            set
            {
                this.m_CanManageExcelTemplate = value;
            }
        }
        public ICommand ManageExcelTemplateCommand
        {
            get
            {
                if (m_ManageExcelTemplateCommand == null)
                {
                    // Built on the first read and reused for every later read.
                    m_ManageExcelTemplateCommand = new RelayCommand(ExecuteManageExcelTemplateCommand, CanExecuteManageExcelTemplateCommand);
                }

                return m_ManageExcelTemplateCommand;
            }
        }
        bool CanExecuteManageExcelTemplateCommand(object obj)
        {
            return this.CanManageExcelTemplate;
        }
        void ExecuteManageExcelTemplateCommand(object obj)
        {
            // Execute re-checks the flag because it does not rely on CanExecute having been
            // consulted.
            if (this.CanManageExcelTemplate)
            {
                IndexedExcelTemplateCollectionView view = new IndexedExcelTemplateCollectionView(null, false, Context,null);
                // InitializeAsync is called, without being awaited, before the dialog is shown.
                view.InitializeAsync();
                view.ShowDialog();
            }
        }

        public Boolean CanManageWordTemplate
        {
            get
            {
                return this.m_CanManageWordTemplate;
            }
            set
            {
                this.m_CanManageWordTemplate = value;
            }
        }
        public ICommand ManageWordTemplateCommand
        {
            get
            {
                if (m_ManageWordTemplateCommand == null)
                {
                    // The command is created lazily, with its CanExecute reading the Word flag.
                    m_ManageWordTemplateCommand = new RelayCommand(ExecuteManageWordTemplateCommand, CanExecuteManageWordTemplateCommand);
                }

                return m_ManageWordTemplateCommand;
            }
        }
        bool CanExecuteManageWordTemplateCommand(object obj)
        {
            return this.CanManageWordTemplate;
        }
        /// <summary>
        /// Word templates are managed through JDocHelper rather than through a view owned by this
        /// tile.
        /// </summary>
        void ExecuteManageWordTemplateCommand(object obj)
        {
            if (this.CanManageWordTemplate)
            {
                // This tile opens no view of its own for Word templates.
                JDocHelper.ManageDocTemplates();
            }
        }
        public Boolean CanManagePlanningTemplate
        {
            get
            {
                return this.m_CanManagePlanningTemplate;
            }
            set
            {
                this.m_CanManagePlanningTemplate = value;
            }
        }
        public ICommand ManagePlanningTemplateCommand
        {
            get
            {
                if (m_ManagePlanningTemplateCommand == null)
                {
                    // Created lazily on the first read of the property.
                    m_ManagePlanningTemplateCommand = new RelayCommand(ExecuteManagePlanningTemplateCommand, CanExecuteManagePlanningTemplateCommand);
                }

                return m_ManagePlanningTemplateCommand;
            }
        }
        bool CanExecuteManagePlanningTemplateCommand(object obj)
        {
            return this.CanManagePlanningTemplate;
        }
        /// <summary>
        /// The planning dialog opens only when the templates load with Status.Ok.
        /// </summary>
        void ExecuteManagePlanningTemplateCommand(object obj)
        {
            if (this.CanManagePlanningTemplate)
            {
                TimetableTemplateCollection templates = new TimetableTemplateCollection(Context);
                // On any status other than Ok, no dialog is shown.
                if (templates.Load() == Status.Ok)
                {
                    // The loaded templates are passed with the flag true and three null arguments.
                    ActivityTemplateCollectionView activitiesView = new ActivityTemplateCollectionView(templates,true, null,null,null);
                    activitiesView.ShowDialog();
                }
            }
        }
        public Boolean CanManageFinancialTemplate
        {
            get
            {
                return this.m_CanManageFinancialTemplate;
            }
            set
            {
                this.m_CanManageFinancialTemplate = value;
            }
        }
        public ICommand ManageFinancialTemplateCommand
        {
            get
            {
                if (m_ManageFinancialTemplateCommand == null)
                {
                    // Built once and then reused.
                    m_ManageFinancialTemplateCommand = new RelayCommand(ExecuteManageFinancialTemplateCommand, CanExecuteManageFinancialTemplateCommand);
                }

                return m_ManageFinancialTemplateCommand;
            }
        }
        bool CanExecuteManageFinancialTemplateCommand(object obj)
        {
            return this.CanManageFinancialTemplate;
        }
        /// <summary>
        /// Shown in the container, not as a dialog, so the earlier view is detached first to
        /// release its collection.
        /// </summary>
        void ExecuteManageFinancialTemplateCommand(object obj)
        {
            if (this.CanManageFinancialTemplate)
            {
                // On the first run there is no earlier view, so nothing is detached.
                if (m_templatesView != null)
                {
                    m_templatesView.DetachCollection();
                }
                FinancialTemplateCollection templates = new FinancialTemplateCollection(Context);
                // The load status is not checked here, so the view opens even when loading does
                // not return Ok.
                templates.Load();
                // The view receives ContainerManager because it is placed in this container rather
                // than shown as a dialog.
                m_templatesView = new FinancialTemplateCollectionView(templates, Context, ContainerManager,false);
                // The view takes its title from this tile's Name.
                m_templatesView.Title = Name;
                // Removing before adding prevents duplicate close handlers when the command runs
                // again.
                ContainerManager.ContainerModel.OnContainerClosed -= ContainerModel_OnContainerClosed;
                ContainerManager.ContainerModel.OnContainerClosed += ContainerModel_OnContainerClosed;
                // SetContent replaces whatever the container showed before with the new view.
                ContainerManager.SetContent(m_templatesView.ControlView);
            }
        }

        /// <summary>
        /// Releases the current financial template view's collection when the container closes.
        /// </summary>
        private void ContainerModel_OnContainerClosed(object sender, EventArgs e)
        {
            // The handler stays subscribed after it runs; if no financial view was ever opened, it
            // does nothing.
            if (m_templatesView != null)
            {
                m_templatesView.DetachCollection();
            }
        }

        public Boolean CanManagePublishTemplate
        {
            get
            {
                return this.m_CanManagePublishTemplate;
            }
            set
            {
                this.m_CanManagePublishTemplate = value;
            }
        }
        public ICommand ManagePublishTemplateCommand
        {
            get
            {
                if (m_ManagePublishTemplateCommand == null)
                {
                    // The last command is also created lazily.
                    m_ManagePublishTemplateCommand = new RelayCommand(ExecuteManagePublishTemplateCommand, CanExecuteManagePublishTemplateCommand);
                }

                return m_ManagePublishTemplateCommand;
            }
        }
        bool CanExecuteManagePublishTemplateCommand(object obj)
        {
            return this.CanManagePublishTemplate;
        }
        /// <summary>
        /// The file definition dialog opens only when the load returns Status.Ok.
        /// </summary>
        void ExecuteManagePublishTemplateCommand(object obj)
        {
            if (this.CanManagePublishTemplate)
            {
                // The file definitions are loaded before the view is built, and only on a
                // successful load is the view shown.
                FileDefinitionCollection fileDefinitions = new FileDefinitionCollection(Context);
                if (fileDefinitions.Load() == Status.Ok)
                {
                    FileDefinitionCollectionView fileDefinitionView = new FileDefinitionCollectionView(fileDefinitions, Context);
                    fileDefinitionView.ShowDialog();
                }
            }
        }
        #endregion
    }
}
