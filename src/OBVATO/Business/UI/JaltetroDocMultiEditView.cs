/*
 * Shows a modal dialog for editing several Jaltetro documents at once. The view holds the sequence
 * of document views it receives and serves as the data context of its control. Two toolbar
 * commands open separate dialogs that edit the folders or the classifications of that same
 * sequence. Once either dialog closes, each document is refreshed. Both commands are disabled when
 * the user lacks edit permission. That permission and the multi-bureau flag are looked up on first
 * use and then cached for the life of the view.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.ObjectModel;

using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Business.Model;
using OBVATO.Classes;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Types;

namespace OBVATO.Business.UI
{
    public class JaltetroDocMultiEditView : JCCoreView, IJCToolbarMenu
    {
        public JaltetroDocMultiEditView(IEnumerable<JaltetroDocumentView> jaltetroDocs, Context context = null, JCContainerManager containerManager = null)
            : base(context, containerManager)
        {
            // Load and save parameter for this report
            ModelUniqueTag = "JaltetroDocMultiEditView";

            // The sequence is stored as given. Each iteration of JaltetroDocs, including the one
            // in Refresh, enumerates it again.
            m_JaltetroDocs = jaltetroDocs;
        }

        public bool ShowDialog()
        {
            // The title is set before ShowModal, which receives it as the window title.
            Title = BUIStrings.EditMultipleJaltetroDocsTitle;

            JCEmptyWindow cv = new JCEmptyWindow();
            cv.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["JaltetroDocIcon"] as Style;

            return ContainerManager.ShowModal(cv, Title, ControlView, this);
        }

        public IEnumerable<JaltetroDocumentView> JaltetroDocs
        {
            get
            {
                return m_JaltetroDocs;
            }
        }

        #region Permissions

        bool? m_IsModeConsultationOnly;

        public bool IsModeConsultationOnly
        {
            get
            {
                if (m_IsModeConsultationOnly == null)
                {
                    // Cached on first read. It is true when the user lacks access, which turns off
                    // both multi-edit commands.
                    m_IsModeConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(-1201, 2, Context);
                }

                return m_IsModeConsultationOnly.GetValueOrDefault();
            }
        }

        bool? m_InMultiBureau;
        public bool InMultiBureau
        {
            get
            {
                if (m_InMultiBureau == null)
                {
                    // Computed once, then returned from the cache.
                    m_InMultiBureau = BTInfoBureau.IsMultiBureau(Context);
                }

                return m_InMultiBureau.Value;
            }
        }

        #endregion

        /// <summary>
        /// Generate the control with which the users interact
        /// </summary>
        /// <returns>A winpf control with which the user can interact</returns>
        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new JaltetroDocMultiEditControl();
            // The control binds to this view, which gives it access to JaltetroDocs, the toolbars
            // and the commands.
            control.DataContext = this;
            return control;
        }

        #region Toolbars

        ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;

        /// <summary>
        /// Gets the toolbox where all the toolbarItems are stored
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    // Created empty on first read. No left-toolbar items are added here.
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }

                return m_LeftToolbarItems;
            }
        }

        ObservableCollection<IJCExecutableItem> m_RightToolbarItems;

        /// <summary>
        /// Gets the toolbox where all the toolbarItems are stored
        /// </summary>
        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    // The field is assigned before the Add calls, so the RightToolbarItems reads
                    // inside them return this new collection without building it again.
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

                    RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["FolderDirectoriesIconButton"] as Style, MultiEditFolderCommand, BUIStrings.TxtMultiEditFolders));

                    RightToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["ClassificationsIconButton"] as Style, MultiEditClassificationsCommand, BUIStrings.TxtMultiEditClassifications));
                }

                return m_RightToolbarItems;
            }
        }

        #endregion
        #region Multi-Edit Classification

        ICommand m_MultiEditClassificationsCommand;
        public ICommand MultiEditClassificationsCommand
        {
            get
            {
                if (m_MultiEditClassificationsCommand == null)
                    m_MultiEditClassificationsCommand = new RelayCommand(x => ExecuteMultiEditClassificationsCommand(), x => CanExecuteMultiEditClassificationsCommand());

                return m_MultiEditClassificationsCommand;
            }
        }

        private bool CanExecuteMultiEditClassificationsCommand()
        {
            return !IsModeConsultationOnly;
        }

        private void ExecuteMultiEditClassificationsCommand()
        {
            // The child dialog gets the same document views and context.
            JaltetroDocMultiEditClassificationView jaltetroView = new JaltetroDocMultiEditClassificationView(JaltetroDocs, Context);

            jaltetroView.ShowDialog();

            // Runs however the dialog was closed, so every document is reloaded or reset after any
            // edit made in it.
            Refresh();
        }

        #endregion
        #region Multi-Edit JaltetroFolder

        ICommand m_MultiEditFolderCommand;
        public ICommand MultiEditFolderCommand
        {
            get
            {
                if (m_MultiEditFolderCommand == null)
                    m_MultiEditFolderCommand = new RelayCommand(x => ExecuteMultiEditFolderCommand(), x => CanExecuteMultiEditFolderCommand());

                return m_MultiEditFolderCommand;
            }
        }

        protected bool CanExecuteMultiEditFolderCommand()
        {
            return !IsModeConsultationOnly;
        }

        /// <summary>
        /// Follows the same steps as the classification command: it shows the dialog, then
        /// refreshes every document.
        /// </summary>
        protected void ExecuteMultiEditFolderCommand()
        {
            JaltetroDocMultiEditJaltetroFolderView jaltetroView = new JaltetroDocMultiEditJaltetroFolderView(JaltetroDocs, Context);

            jaltetroView.ShowDialog();

            Refresh();
        }

        #endregion

        private void Refresh()
        {
            foreach (var doc in JaltetroDocs)
            {
                // A nonzero Id means the data has a stored record and is reloaded from it. An Id
                // of 0 has nothing to reload, so the view rebuilds its default data instead.
                if (doc.Data.Id != 0)
                {
                    doc.Data.Refresh();
                }
                else
                {
                    doc.CreateDefaultData();
                }
            }
        }

        int[] m_JaltetroDocIds;
        IEnumerable<JaltetroDocumentView> m_JaltetroDocs;
    }
}
