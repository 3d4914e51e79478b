/*
 * Lets the user edit the list of opening in-transit transactions for a selected bank account
 * inside a modal window. The model is created lazily with the view's Context, and its
 * PropertyChanged events go to the base DataPropertyChanged handler. OnDataPropertyChanged reacts
 * to SelectedBank by discarding the cached collection view, so the grid is rebuilt from
 * Model.Transactions. Add creates a transaction with one posting on the selected bank, Remove
 * deletes a row, Save validates and closes the window on success, and Cancel reverts the model and
 * rebuilds the rows. The edit commands depend on a permission check and on Model.AllowEdit.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class InTransitOpeningView : JCCoreView
    {
        /// <summary>
        /// Nullable so the permission lookup runs only on the first read of IsModeConsultationOnly
        /// and is then cached for the lifetime of the view.
        /// </summary>
        private bool? m_IsModeConsultationOnly = null;
        private InTransitOpeningCollectionView m_OpeningCollectionView = null;
        private System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> m_LeftToolbarItems = null;
        private System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> m_RightToolbarItems = null;
        private InTransitOpeningModel m_Model = null;
        private ICommand m_SaveCommand = null;
        private ICommand m_CancelCommand = null;
        private ICommand m_AddItemCommand = null;
        private RelayCommand m_RemoveItemCommand = null;

        public InTransitOpeningView(Context context = null, JCContainerManager containerManager = null): base(context, containerManager)
        {
        }

        public bool ShowDialog()
        {
            JCEmptyWindow Window = new JCEmptyWindow();

            Window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["FournisseurIcon"] as System.Windows.Style;
            Window.Width = 800;
            Window.Height = 800;

            // Returns the result of ShowModal; a successful save calls CloseContainer(true) to end
            // this modal session.
            return ContainerManager.ShowModal(Window, ModelStrings.TxtOutstandingCheck, ControlView, this);
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                // The mode is consultation-only whenever HasAccess answers false for these
                // arguments.
                if(m_IsModeConsultationOnly == null)
                {
                    // Si on a l'accès rw, on n'est pas en mode consul
                    m_IsModeConsultationOnly = Singleton<PermissionManager>.Instance.HasAccess(-1301, 2, Context) == false;
                }

                return (bool)m_IsModeConsultationOnly;
            }
        }

        public InTransitOpeningCollectionView OpeningCollectionView
        {
            get
            {
                if(m_OpeningCollectionView == null)
                {
                    // Reading Model here creates the model if it does not exist yet, so the view
                    // always wraps the current Model.Transactions.
                    m_OpeningCollectionView = new InTransitOpeningCollectionView(Model.Transactions, Context, null);

                    // Rows are sorted by TransDate ascending, and the sort is added again each
                    // time the view is rebuilt.
                    m_OpeningCollectionView.CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(nameof(InTransitOpeningItemModel.TransDate), System.ComponentModel.ListSortDirection.Ascending));
                }

                return m_OpeningCollectionView;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                // The left toolbar starts empty and nothing in this class adds to it.
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem>();

                }

                return m_LeftToolbarItems;
            }
        }

        public System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem>();

                    // The single Add button is bound to AddItemCommand, so its enabled state
                    // follows CanExecuteAddItemCommand.
                    m_RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["AddButton"] as Style, AddItemCommand, UIStrings.ToolTipAdd, null));
                }

                return m_RightToolbarItems;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement Control = new InTransitOpeningControl();
            // The control binds against this view object, so the commands and collections below
            // are what the XAML sees.
            Control.DataContext = this;

            return Control;
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);

            // After the bank changes, clearing the cache makes the next read of
            // OpeningCollectionView rebuild from the model's transactions. The notification makes
            // the binding perform that read.
            if (propertyName == "SelectedBank")
            {
                m_OpeningCollectionView = null;

                NotifyPropertyChanged(nameof(OpeningCollectionView));
            }
        }

        public InTransitOpeningModel Model
        {
            get
            {
                if (m_Model == null)
                {
                    m_Model = new InTransitOpeningModel(Context);
                    // Subscribed only once, because the model is created only once.
                    m_Model.PropertyChanged += DataPropertyChanged;
                }

                return m_Model;
            }
        }

        #region Commands

        #region SaveCommand

        public ICommand SaveCommand
        {
            get
            {
                if (m_SaveCommand == null)
                {
                    m_SaveCommand = new RelayCommand(x => ExecuteSaveCommand(x), x => CanExecuteSaveCommand(x));
                }

                return m_SaveCommand;
            }
        }

        /// <summary>
        /// Valide si on est en mode édition et qu'on a des modifications à sauvegarder
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected virtual bool CanExecuteSaveCommand(object parameter)
        {
            // Save is enabled only when the model has unsaved changes and allows editing.
            return Model != null && Model.IsDirty == true && Model.AllowEdit == true;
        }

        protected virtual bool ExecuteSaveCommand(object parameter)
        {
            // Validation runs before Save; on failure the message joins ErrInvalidData and
            // GetErrorMsg(0) with a newline, and nothing is saved.
            if (Model.IsValid() == false)
            {
                JCMsgBox.ShowError(UIStrings.ErrInvalidData + Environment.NewLine + Model.GetErrorMsg(0), "", null);
                return false;
            }

            Status Result = Model.Save();

            if (Result == Status.Ok)
            {
                // The window closes only on Status.Ok; on any other status it stays open and false
                // is returned.
                ContainerManager.CloseContainer(true);
            }

            return Result == Status.Ok;
        }
        #endregion

        #region CancelCommand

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

        /// <summary>
        /// Valide si on est en mode édition et qu'on a des modifications à sauvegarder
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        protected virtual bool CanExecuteCancelCommand(object parameter)
        {
            // Cancel uses the same condition as Save, so it is available only when there are edits
            // to revert.
            return Model != null && Model.IsDirty == true && Model.AllowEdit == true;
        }

        protected virtual void ExecuteCancelCommand(object parameter)
        {
            // After the model reverts, the cached view is dropped and rebuilt, so the displayed
            // rows match the reverted transactions.
            Model.Cancel();

            m_OpeningCollectionView = null;

            NotifyPropertyChanged(nameof(OpeningCollectionView));
        }
        #endregion

        #region AddItem

        public ICommand AddItemCommand
        {
            get
            {
                if (m_AddItemCommand == null)
                {
                    m_AddItemCommand = new NamedRelayCommand(UIStrings.AddItemCommand, ExecuteAddItemCommand, CanExecuteAddItemCommand, 0, 1);
                }

                return m_AddItemCommand;
            }
        }

        private void ExecuteAddItemCommand(object parameter)
        {
            // The new transaction is an opening in-transit entry dated one day before
            // Model.OpeningDate. For example, an opening date of the first of a month gives the
            // last day of the previous month.
            GLTransaction Trans = new GLTransaction(Context);

            Trans.TransType = GLTransactionType.OpeningInTransit;
            Trans.TransDate = Model.OpeningDate.AddDays(-1);

            // The posting is marked fake, carries the selected bank as its account, and is linked
            // both ways: through TransactionRef and through Trans.Postings.
            GLPosting Posting = new GLPosting(Context);

            Posting.AccountId = Model.SelectedBank;
            Posting.TransactionRef = Trans;
            Posting.IsFakePosting = true;

            Trans.Postings.Add(Posting);

            // The transaction is wrapped in an item model and added through the collection view,
            // so it goes into the sorted grid.
            OpeningCollectionView.AddItem(new InTransitOpeningItemModel(Trans));
        }

        private bool CanExecuteAddItemCommand(object parameter)
        {
            // Adding requires read-write permission and an editable model.
            return IsModeConsultationOnly == false && Model.AllowEdit == true;
        }

        #endregion

        #region RemoveItemCommand

        public ICommand RemoveItemCommand
        {
            get
            {
                if (m_RemoveItemCommand == null)
                {
                    m_RemoveItemCommand = new NamedRelayCommand(UIStrings.RemoveItemCommand, x => ExecuteRemoveItem(x), x => CanExecuteRemoveItem(x), 0, 1);
                }

                return m_RemoveItemCommand;
            }
        }

        protected virtual void ExecuteRemoveItem(object parameter)
        {
            // Execute repeats the CanExecute checks, so a direct call with a null item, without
            // permission, or on a non-editable model does nothing.
            if (parameter != null && IsModeConsultationOnly == false && Model.AllowEdit == true)
            {
                OpeningCollectionView.RemoveItem(parameter);
            }
        }

        protected virtual bool CanExecuteRemoveItem(object parameter)
        {
            // Removal needs an item passed as the command parameter in addition to the permission
            // and edit checks.
            return parameter != null && IsModeConsultationOnly == false && Model.AllowEdit == true;
        }

        #endregion
        #endregion
    }
}
