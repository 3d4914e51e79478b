/*
 * Backs a modal dialog for the opening transactions of client accounts receivable. ShowDialog
 * opens the view in a window through the container manager, and the control built by
 * GetDefaultControl binds to this view. The model, the sorted collection view over the model's
 * transactions, both commands and the read-only flag are each created on first read and then
 * reused for the life of the view. Save validates and saves the model, and closes the container
 * with true only when saving returns Status.NoError. Cancel closes it with false, and both
 * commands are enabled only while the model reports unsaved changes.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Reporting;
using OBVATO.Core.Reporting.Printing;
using OBVATO.Core.UI;
using OBVATO.Reporting;
using OBVATO.Utilities;
using System;
using System.Windows;
using System.Windows.Input;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class ClientOpeningView : JCCoreView
    {
        #region Attributes

        /// <summary>
        /// Null means the permission has not been checked yet; after the first read of
        /// IsModeConsultationOnly it holds the cached answer.
        /// </summary>
        private bool? m_IsModeConsultationOnly;

        /// <summary>
        /// Created on first read of OpeningCollectionView and kept, so its sort description is
        /// added only once.
        /// </summary>
        private ClientOpeningCollectionView m_OpeningCollectionView;

        private ClientOpeningModel m_Model;
        private ICommand m_SaveCommand;

        private ICommand m_CancelCommand;
        #endregion Attributes

        #region Constructor
        public ClientOpeningView(Context context = null, JCContainerManager containerManager = null) : base(context, containerManager)
        {
        }

        #endregion

        #region method
        public bool ShowDialog()
        {
            // The window carries only the icon and a fixed 800 by 800 size; the title and content
            // go to ShowModal.
            JCEmptyWindow window = new JCEmptyWindow
            {
                JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["EncaissementIcon"] as Style,
                Width = 800,
                Height = 800
            };

            // Returns the result ShowModal reports for the window.
            return this.ContainerManager.ShowModal(window, "Implantation des comptes à recevoir", this.ControlView, this);
        }

        #endregion method

        #region properties

        public bool IsModeConsultationOnly
        {
            get
            {
                // The permission is asked only once per view instance, so a permission change is
                // not seen until a new view is made.
                if (m_IsModeConsultationOnly == null)
                {
                    // The view is read-only when HasAccess returns false for the opening-balance
                    // feature id with argument 2.
                    m_IsModeConsultationOnly = !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerTransactionTypeGLOpeningBalance, 2, this.Context);
                }
                return m_IsModeConsultationOnly.Value;
            }
        }
        public string TotalString
        {
            get
            {
                return BUIStrings.AccountReceivableTotal;
            }
        }

        public ClientOpeningCollectionView OpeningCollectionView
        {
            get
            {
                if (m_OpeningCollectionView == null)
                {
                    // Reading Model here creates the model if needed, so the collection wraps the
                    // Transactions of the single cached model.
                    m_OpeningCollectionView = new ClientOpeningCollectionView(this.Model.Transactions, Context);
                    // Rows are shown in ascending MatterNumber order.
                    m_OpeningCollectionView.CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription("MatterNumber", System.ComponentModel.ListSortDirection.Ascending));
                }
                return m_OpeningCollectionView;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new ClientOpeningControl();
            // Its bindings resolve against this view's properties and commands.
            control.DataContext = this;
            return control;
        }

        public ClientOpeningModel Model
        {
            get
            {
                if (m_Model == null)
                {
                    // One model per view; every other property reads from this same instance.
                    m_Model = new ClientOpeningModel(Context);
                }
                return m_Model;
            }
        }

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    // The command is built once; CanExecute still reevaluates the dirty state each
                    // time it is queried.
                    m_SaveCommand = new RelayCommand(x => ExecuteSaveCommand(x), x => CanExecuteSaveCommand(x));
                }
                return m_SaveCommand;
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                if (m_CancelCommand == null)
                {
                    m_CancelCommand = new RelayCommand(x => ExecuteCancelCommand(x), x => CanExecuteCancelCommand(x));
                }
                return m_CancelCommand;
            }
        }

        protected virtual bool CanExecuteSaveCommand(object parameter)
        {
            // Save stays disabled until the model reports changes.
            return Model != null && Model.IsDirty;
        }

        protected virtual bool ExecuteSaveCommand(object parameter)
        {
            // On invalid data, the error from Model.GetErrorMsg(0) is shown and false is returned
            // without saving, leaving the window open.
            if (Model.IsValid() == false)
            {
                JCMsgBox.ShowError(UIStrings.ErrInvalidData + Environment.NewLine + Model.GetErrorMsg(0));
                return false;
            }
            Status returnStatus = Model.Save();
            // Only Status.NoError closes the container; any other status keeps the window open and
            // returns false.
            if (returnStatus == Status.NoError)
            {
                this.ContainerManager.CloseContainer(true);
            }
            return returnStatus == Status.NoError;
        }


        protected virtual bool CanExecuteCancelCommand(object parameter)
        {
            // Cancel is also tied to IsDirty, so with no pending changes this command is disabled.
            return Model != null && Model.IsDirty;
        }

        protected virtual void ExecuteCancelCommand(object parameter)
        {
            // Closes with false; nothing is saved.
            this.ContainerManager.CloseContainer(false);
        }

        #endregion properties

    }
}
