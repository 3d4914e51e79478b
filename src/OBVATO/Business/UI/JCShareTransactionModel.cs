/*
 * Edit model for one ShareTransaction, shown in a modal window whose control depends on the
 * transaction's operation. AttachData adds the Save and Delete toolbar items and DetachData clears
 * both toolbar lists, so each attach starts from empty lists. Saving and deleting both depend on
 * IsModeConsultationOnly, a write-permission check that runs once and is then cached. ShowDialog
 * binds the window to this model, uses the operation for the title and returns ShowModal's result.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.Corporate.DataObjects;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities.Extensions;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Edit model of one share transaction (emission, transfer, conversion, split, purchase...),
    /// shown in a modal window with the control of its kind of operation.
    /// </summary>
    public class JCShareTransactionModel : JCBusinessObjectModel<ShareTransaction>, IJCToolbarMenu
    {
        #region Member Variables
        /// <summary>
        /// Null until IsModeConsultationOnly is first read, then fixed for the life of this model.
        /// </summary>
        private bool? m_IsModeConsultationOnly;
        private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
        private ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
        #endregion

        #region Constructors
        public JCShareTransactionModel(ShareTransaction transaction, JCContainerManager containerManager)
            : base(transaction?.Context, transaction, true, containerManager)
        {
            ModelUniqueTag = "JCShareTransactionModel";
        }
        #endregion

        #region Public Properties
        public ICSRHandler CSRHandler
        {
            get;
            set;
        }

        public bool IsModeConsultationOnly
        {
            get
            {
                // Computed once: the model is consultation-only when write access to
                // ShareTransaction cannot be had in this Context. A later change of permission is
                // not seen.
                if (!m_IsModeConsultationOnly.HasValue)
                    m_IsModeConsultationOnly = !PermissionManager.Instance.CouldHaveAccess(typeof(ShareTransaction), BTFeaturePermission.Actions.Write, Context);
                return m_IsModeConsultationOnly.Value;
            }
        }

        public ObservableCollection<IJCExecutableItem> LeftToolbarItems
        {
            get
            {
                // Created on first read, so bindings and AttachData always get a list.
                if (m_LeftToolbarItems == null)
                    m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
                return m_LeftToolbarItems;
            }
        }

        public ObservableCollection<IJCExecutableItem> RightToolbarItems
        {
            get
            {
                if (m_RightToolbarItems == null)
                    m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
                return m_RightToolbarItems;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows the transaction in a modal window; the operation, when given, names the window
        /// (the transaction keeps its own operation). True when the transaction was saved.
        /// </summary>
        public bool ShowDialog(ShareOperations? operation = null)
        {
            // Without a transaction no window opens and the result is false.
            if (Data == null)
                return false;

            JCEmptyWindow wnd = new JCEmptyWindow() { Width = 655, Height = 600 };
            wnd.DataContext = this;
            // The argument changes only the title. ShowDialog(X) on a transaction whose operation
            // is Y shows title X, but GetDefaultControl still picks the control from Y.
            wnd.Title = (operation ?? Data.Operation).GetEnumDescription();
            wnd.Closing += new System.ComponentModel.CancelEventHandler(window_Closing);
            ContainerManager.CanCloseParentWindow = true;
            return ContainerManager.ShowModal(wnd, wnd.Title, ControlView, this);
        }
        #endregion

        #region Base Class Overrides
        protected override void AttachData()
        {
            base.AttachData();
            // Save is added before Delete. These are added on every attach, and DetachData's Clear
            // keeps a re-attach from adding a second pair.
            RightToolbarItems.Add(GetSaveToolbarItemModel());
            RightToolbarItems.Add(GetDeleteToolbarItemModel());
        }

        public override void DetachData()
        {
            base.DetachData();
            // Clears both lists, matching AttachData's adds; LeftToolbarItems is cleared too,
            // though nothing in this class fills it.
            RightToolbarItems.Clear();
            LeftToolbarItems.Clear();
        }

        /// <summary>
        /// The control of the transaction's kind of operation.
        /// </summary>
        protected override FrameworkElement GetDefaultControl()
        {
            // The checks run in order, so an operation classed as an emission gets the emission
            // control even if a later test would also match. Any operation that matches none of
            // them falls through to the transfer control.
            ShareOperations operation = Data.Operation;
            if (BTShareTransaction.IsEmission(operation))
                return new JCShareEmissionControl() { DataContext = this };
            if (operation == ShareOperations.Split || operation == ShareOperations.ReverseSplit)
                return new JCShareSplitControl() { DataContext = this };
            if (BTShareTransaction.IsConversion(operation))
                return new JCShareConversionControl() { DataContext = this };
            if (BTShareTransaction.IsPurchase(operation))
                return new JCSharePurchaseControl() { DataContext = this };
            return new JCShareTransfertControl() { DataContext = this };
        }

        protected override bool CanExecuteSave(object parameter)
        {
            // Consultation-only mode blocks saving even when the base class allows it.
            return base.CanExecuteSave(parameter) && !IsModeConsultationOnly;
        }

        protected override bool CanExecuteDeleteItem(object parameter)
        {
            // Deletion needs all of these: the base rule, a transaction that is already stored,
            // write permission, delete permission and BTShareTransaction's own check. Because of
            // short-circuiting, the delete-permission lookup and the BTShareTransaction check run
            // only when the earlier conditions pass.
            return base.CanExecuteDeleteItem(parameter) && !Data.IsNew && !IsModeConsultationOnly
                && PermissionManager.Instance.CouldHaveAccess(typeof(ShareTransaction), BTFeaturePermission.Actions.Delete, Context)
                && BTShareTransaction.CanDeleteTransaction(Data);
        }
        #endregion
    }
}
