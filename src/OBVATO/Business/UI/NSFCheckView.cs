/*
 * Edits an NSF check in a modal window. The user picks one of the model's payments either by
 * typing its sequence number or through a search dialog. The payment list view and the CSR handler
 * are built lazily from the model and dropped when the model is detached. A MatterId change, or a
 * change with no property name, therefore rebuilds them for the new matter. ShowDialog refuses to
 * open a new record when the NSF system accounts are not valid, and saving first asks for
 * confirmation through ConfirmSaveWarning.
 */
using OBVATO.Business.Model;
using OBVATO.Business.UI.ValriRio;
using OBVATO.Core.DataItems;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class NSFCheckView : BusinessObjectEditView
    {
        /// <summary>
        /// Wraps CheckModel.Payments and is created on first read; DetachModel detaches and clears
        /// it.
        /// </summary>
        private GLDepotCheckCollectionView m_PaymentCollectionView;
        /// <summary>
        /// Created on first read from CheckModel.MatterRef, so it reflects a new matter only after
        /// DetachModel has cleared it.
        /// </summary>
        private ICSRHandler m_CSRHandler;
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        private ICommand m_SelectCheckCommand;

        public NSFCheckView(NSFCheckModel check, Context context = null, JCContainerManager containerManager = null) : base(check, context, containerManager)
        {
            ModelUniqueTag = "NSFCheckView";
        }

        #region Properties

        public NSFCheckModel CheckModel => Model as NSFCheckModel;

        /// <summary>
        /// Both toolbar collections start empty and are created on first read; nothing in this
        /// class fills them.
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                {
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_RightToolbarItems;
            }
        }

        public ICommand SelectCheckCommand
        {
            get
            {
                if (m_SelectCheckCommand == null)
                {
                    // Execution is allowed only while CheckModel.CanSelectCheck is true; the
                    // argument is cast with as to the selection control's CommandParameter.
                    m_SelectCheckCommand = new RelayCommand(x => SelectCheck(x as JCObjectDependancySelectionControl.CommandParameter), x => CheckModel.CanSelectCheck);
                }
                return m_SelectCheckCommand;
            }
        }
        #endregion

        #region Methods
        public bool ShowDialog()
        {
            // Only new records are checked, so an existing NSF check can still be reopened when
            // the NSF system accounts are not valid.
            if (Model.IsNew && !OBVATO.Core.BusinessTools.Ledger.BTSubLedgerTransaction.ValidSystemAccounts(Context, SubLedgerTransactionType.NSF))
            {
                JCMsgBox.ShowError(OBVATO.Business.Model.ModelStrings.ErrNeedConfigSystemAccount);
                return false;
            }
            JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ListIcon"] as Style, SizeToContent = SizeToContent.WidthAndHeight };
            // The return value is the modal result from the container manager, which receives
            // ControlView and this view.
            return ContainerManager.ShowModal(window, FinanceStrings.NSFTitle, ControlView, this);
        }

        public GLDepotCheckCollectionView PaymentCollectionView
        {
            get
            {
                if (m_PaymentCollectionView == null)
                {
                    // On the next read after DetachModel, a fresh view wraps the current model's
                    // Payments.
                    m_PaymentCollectionView = new GLDepotCheckCollectionView(CheckModel.Payments, Context);
                }
                return m_PaymentCollectionView;
            }
        }

        public ICSRHandler CSRHandler
        {
            get
            {
                if (m_CSRHandler == null)
                {
                    m_CSRHandler = new CSRHandler(Context, CheckModel.MatterRef);
                }
                return m_CSRHandler;
            }
            set
            {
                if (m_CSRHandler != value)
                {
                    m_CSRHandler = value;
                    NotifyPropertyChanged(nameof(CSRHandler));
                }
            }
        }

        protected override void DetachModel()
        {
            base.DetachModel();

            if (m_PaymentCollectionView != null)
            {
                m_PaymentCollectionView.DetachCollection();
                m_PaymentCollectionView = null;
            }
            // Assigning the field directly skips the setter's change notification; the next read
            // builds a new handler from the current MatterRef.
            m_CSRHandler = null;
        }

        protected override void AttachModel()
        {
            // Nothing is rebuilt here; the payment view and the CSR handler are recreated by their
            // getters when next read.
            base.AttachModel();
        }

        public override void OnDataPropertyChanged(string propertyName)
        {
            base.OnDataPropertyChanged(propertyName);
            // A null or empty name means all properties changed, so it is handled like a MatterId
            // change.
            if (string.IsNullOrEmpty(propertyName) || propertyName == "MatterId")
            {
                // Detach must come first so the payment view and the handler tied to the old
                // matter are discarded before reattaching.
                DetachModel();
                AttachModel();
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new NSFCheckControl();
            // The control's DataContext is this view, not the model.
            control.DataContext = this;
            return control;
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            // When the warning is not confirmed, the save stops and returns false.
            if (!ConfirmSaveWarning())
            {
                return false;
            }
            return base.ExecuteSaveCommand(parameter);

        }

        private void SelectCheck(JCObjectDependancySelectionControl.CommandParameter param)
        {
            GLDepotCheckCollectionItemModel selectedItem = null;

            if (CheckModel.SelectedGLDepotCheck != null)
            {
                // Typing the sequence that is already selected does nothing; for example, with
                // sequence 12 selected and the search "12", the method returns at once.
                if (CheckModel.SelectedGLDepotCheck.Sequence.ToString() == param.SearchString)
                {
                    return;
                }
            }
            // On instancie une collectionview pour rechercher, au lieu de réutiliser PaymentCollectionView
            var pview = new GLDepotCheckCollectionView(CheckModel.Payments, Context);
            pview.InitializeFind();
            if (!string.IsNullOrEmpty(param.SearchString))
            {
                // The search text is also set as this separate view's filter before any dialog is
                // shown.
                pview.Filter = param.SearchString;
                // Matching is an exact string compare on Sequence. A choice is made only for a
                // single match; for example, two payments with sequence 5 leave selectedItem null
                // and open the dialog.
                var v = CheckModel.Payments.Where(x => x.Sequence.ToString() == param.SearchString);
                if (v.Count() == 1)
                {
                    selectedItem = v.First();
                    CheckModel.SelectedGLDepotCheck = selectedItem;
                }
            }
            // SI aucun item n'a été trouvé à partir du filtre, on fait la GUI
            if (selectedItem == null && pview.ShowDialog() && pview.SelectedItem != null && pview.SelectedItem is GLDepotCheckCollectionItemModel item)
            {
                // The dialog choice replaces the selection only when the dialog returns true and
                // the chosen item is a GLDepotCheckCollectionItemModel; cancelling keeps the
                // previous selection.
                var s = pview.SelectedItem as GLDepotCheckCollectionItemModel;
                CheckModel.SelectedGLDepotCheck = s;
            }
        }
        #endregion
    }
}
