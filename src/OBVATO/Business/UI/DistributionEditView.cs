/*
 * Backs the fee distribution edit dialog. It wraps a DistributionEditModel, exposes its
 * distributions through a lazily built DistributionCollectionView, and supplies the control,
 * toolbar lists and commands the dialog binds to. ShowDialog opens a modal window with ControlView
 * and this view. Saving either only validates the model or calls Transaction.Save, reports any
 * failing status, and may then close the container. Detaching the model discards the collection
 * view so the next read rebuilds it, and AttachModel raises a change so bindings pick up the new
 * one.
 */
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Extensions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class DistributionEditView : BusinessObjectEditView, IJCToolbarMenu
    {
        /// <summary>
        /// Nullable so that a value not yet computed is told apart from a computed false.
        /// </summary>
        private bool? m_IsModeConsultationOnly;
        private DistributionCollectionView m_DistributionCollectionView;

        public DistributionEditView(DistributionEditModel transaction, Context context = null, JCContainerManager containerManager = null) :
          base(transaction, context, containerManager)
        {
            ModelUniqueTag = nameof(DistributionEditView);
        }

        public bool ShowDialog()
        {
            // The icon style is looked up by key in the shared resource dictionary; the as-cast
            // gives null if that entry is not a Style.
            var dialog = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["RepartHonorairesIcon"] as Style };
            // Set before the window is shown, so the flag is already in place for a later
            // CloseContainer call.
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(dialog, BUIStrings.DistributionFeesRecovery, ControlView, this);
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                if (!m_IsModeConsultationOnly.HasValue)
                {
                    // Computed once from CanEdit on first read and cached for the life of the
                    // view.
                    m_IsModeConsultationOnly = !Transaction.CanEdit;
                }
                return m_IsModeConsultationOnly.Value;
            }
        }

        public DistributionCollectionView DistributionCollectionView
        {
            get
            {
                if (m_DistributionCollectionView == null)
                {
                    // Built from the current model's Distributions; DetachModel clears it, so a
                    // newly attached model gets a fresh view.
                    m_DistributionCollectionView = new DistributionCollectionView(Transaction.Distributions, Context);
                }
                return m_DistributionCollectionView;
            }
        }

        protected override void AttachModel()
        {
            base.AttachModel();
            // Refreshes bindings to the distribution collection view.
            NotifyPropertyChanged(nameof(DistributionCollectionView));
        }

        protected override void DetachModel()
        {
            base.DetachModel();

            if (m_DistributionCollectionView != null)
            {
                // The old view is released from its collection before the reference is cleared,
                // and the next getter call builds a new one.
                m_DistributionCollectionView.DetachCollection();
                m_DistributionCollectionView = null;
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement control = new DistributionEditControl();
            // The control's DataContext is this view, so its bindings resolve against this class's
            // properties and commands.
            control.DataContext = this;
            return control;
        }

        protected override bool ExecuteSaveCommand(object parameter)
        {
            bool canCloseContainer = false;
            // Only a boxed bool can ask for the close. Null or any other value leaves
            // canCloseContainer false: true closes, but the string "true" does not.
            if (parameter is bool)
            {
                canCloseContainer = (bool)parameter;
            }

            Status status = Status.OK;

            if (ValidateOnly)
            {
                // In validate-only mode nothing is written and the container always closes if the
                // model is valid.
                canCloseContainer = true;

                if (!Model.IsValid())
                {
                    status = Status.ErrWriteRecord;
                }
            }
            else
            {
                status = Transaction.Save();
            }

            // A failed validation or save shows the error message and returns false without trying
            // to close the container.
            if (status != Status.OK)
            {
                ShowSaveErrorMsg(status);
                return false;
            }

            if (canCloseContainer)
            {
                // The container manager can refuse the close; the method still returns true
                // because the save or validation succeeded.
                if (ContainerManager.CanCloseContainer())
                {
                    // Suppresses the dirty prompt while the container closes, since the data was
                    // just saved or validated.
                    m_SupressDirtyNotification = true;
                    ContainerManager.CloseContainer(true);
                }
            }
            return true;
        }

        /// <summary>
        /// Null if Model is not a DistributionEditModel; the constructor takes one, and the members
        /// here assume the cast succeeds.
        /// </summary>
        protected DistributionEditModel Transaction { get { return this.Model as DistributionEditModel; } }

        #region IJCToolbarMenu Members
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;

        /// <summary>
        /// Gets the items displayed on the left side of the toolbar menu
        /// </summary>
        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                // Created empty on first read; nothing in this class adds items to it.
                if (m_LeftToolbarItems == null)
                {
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                }
                return m_LeftToolbarItems;
            }
        }

        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        /// <summary>
        /// Gets the items displayed on the right side of the toolbar menu
        /// </summary>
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
        #endregion

        #region Reset command
        private ICommand m_ResetCommand;
        public ICommand ResetCommand
        {
            get
            {
                if (m_ResetCommand == null)
                {
                    // Created once on first read and reused, pairing the reset action with its
                    // enable check.
                    m_ResetCommand = new NamedRelayCommand("Reset", ExecuteResetCommand, CanExecuteResetCommand);
                }
                return m_ResetCommand;
            }
        }

        private void ExecuteResetCommand(object parameter)
        {
            // Reading DistributionCollectionView builds the view on first use if it does not exist
            // yet.
            foreach (DistributionCollectionItemModel distribution in DistributionCollectionView.Details)
            {
                // Reset makes the net amount equal billed hours plus billed adjustments again,
                // e.g. 800 + 50 gives 850.
                distribution.NetMnt = distribution.BilledHourMnt + distribution.BilledAjustementMnt;
            }
        }

        private bool CanExecuteResetCommand(object parameter)
        {
            // Enabled only when a row's net differs from that sum, using AmountNotEqual instead of
            // plain !=.
            return DistributionCollectionView.Details.Any(x => x.NetMnt.AmountNotEqual(x.BilledHourMnt + x.BilledAjustementMnt));
        }
        #endregion
    }
}
