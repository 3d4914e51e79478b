/*
 * Edits a supplier purchase template in a modal window, showing SupplierPurchaseTemplateControl
 * bound to this view. Postings are edited through a GLPostingTemplateCollectionView over the
 * template's Postings, built on first read. When the modal returns, ShowDialog itself detaches the
 * model. That releases the postings view, clears the cached template and resets two localizable
 * string lists. Editing commands are blocked without access level 2 on the template-management
 * feature, while delete checks level 4 instead.
 */
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.UI;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DataObjects.Entities;
using OBVATO.Core.Filter;
using OBVATO.Core.MetaData;
using static OBVATO.Core.Storage.DbStorage;
using OBVATO.Core.UI;
using OBVATO.Core.UI.Behaviors;
using OBVATO.Utilities;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using static OBVATO.Core.DataObjects.IndexedDataEntity;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
    public class SupplierPurchaseTemplateEditView : BusinessObjectEditView,IJCToolbarMenu
    {
		private ICSRHandler m_CSRHandler;
		private ObservableCollection<IJCExecutableItem> m_RightToolbarItems = null;
		private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems = null;
		private SupplierPurchaseTemplateModel m_Template;
		private GLPostingTemplateCollectionView m_PostingCollectionView;
		private ICommand m_InitializeTemplateFromTransactionCommand;
		public SupplierPurchaseTemplateEditView(SupplierPurchaseTemplateModel template, Context context = null, JCContainerManager containerManager = null) :
			base(template, context, containerManager)
		{
			ModelUniqueTag = "SupplierPurchaseTemplateEditView";
		}

		public bool ShowDialog()
		{
			// Set before the modal opens, so it applies for the whole dialog.
			ContainerManager.CanCloseParentWindow = true;

			JCEmptyWindow w = new JCEmptyWindow { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["TransactionTemplateIcon"] as Style };

			var result = ContainerManager.ShowModal(w, FinanceStrings.SuppPurchaseTemplateModalTitle, ControlView, this);

			// Detaching right after the modal closes, whatever its result, releases the postings
			// view and the cached template before the result reaches the caller.
			DetachModel();

			return result;
		}

		public GLPostingTemplateCollectionView PostingCollectionView
		{
			get
			{
				if (m_PostingCollectionView == null)
				{
					// Template rows use the general-ledger template row view; when the template is
					// new, that view's constructor adds one blank row.
					m_PostingCollectionView = new GLPostingTemplateCollectionView(TemplateModel.Postings, TemplateModel);
				}

				return m_PostingCollectionView;
			}
		}

		public bool IsModeConsultationOnly
		{
			get
			{
				// Checked again on each read; true whenever access level 2 is missing.
				return !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerManageFinanceTemplate, 2,Context);
			}
		}
		public ICSRHandler CSRHandler
		{
			get
			{
				if (m_CSRHandler == null)
				{
					// Created for this Context on first read unless a handler was assigned first.
					m_CSRHandler = new ValriRio.CSRHandler(Context);
				}

				return m_CSRHandler;
			}
			set
			{
				// Notifies only when a different handler is assigned.
				if (m_CSRHandler != value)
				{
					m_CSRHandler = value;
					NotifyPropertyChanged("CSRHandler");
				}
			}
		}
		protected override void AttachModel()
		{
			base.AttachModel();
			// Passing a null name signals that all properties changed, so every binding re-reads
			// against the attached model.
			NotifyPropertyChanged(null);
		}
		protected override void DetachModel()
		{
			base.DetachModel();

			// Cleared so TemplateModel casts afresh from the next Model.
			m_Template = null;

			if (m_PostingCollectionView != null)
			{
				m_PostingCollectionView.DetachCollection();
				m_PostingCollectionView = null;
			}

			// Resets both named string lists in LocalizableStringManager for this Context after
			// the template is released.
			Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_name", Context);
			Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_description", Context);
		}
		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement c = new SupplierPurchaseTemplateControl();
			c.DataContext = this;

			return c;
		}
		protected override bool CanExecuteCancelCommand(object parameter)
		{
			// Cancel, save-and-create and save each add the read-only check on top of the base
			// rules.
			return base.CanExecuteCancelCommand(parameter) && !IsModeConsultationOnly;
		}
		protected override bool CanExecuteDeleteCommand(object parameter)
		{
			// Delete ignores IsModeConsultationOnly and instead requires access level 4 on the
			// same feature.
			return base.CanExecuteDeleteCommand(parameter) && Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerManageFinanceTemplate, 4, Context);
		}
		protected override bool CanExecuteSaveAndCreateCommand(object parameter)
		{
			return base.CanExecuteSaveAndCreateCommand(parameter) && !IsModeConsultationOnly;
		}
		protected override bool CanExecuteSaveCommand(object parameter)
		{
			return base.CanExecuteSaveCommand(parameter) && !IsModeConsultationOnly;
		}
		public SupplierPurchaseTemplateModel TemplateModel
		{
			get
			{
				if (m_Template == null)
				{
					// A failed cast leaves m_Template null, so the cast is tried again on the next
					// read.
					m_Template = Model as SupplierPurchaseTemplateModel;
				}

				return m_Template;
			}
		}
		public ObservableCollection<IJCExecutableItem> LeftToolbarItems
		{
			get
			{
				if (m_LeftToolbarItems == null)
				{
					m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();
					// One left-toolbar entry, driven by InitializeTemplateFromTransactionCommand,
					// so it greys out in read-only mode.
					m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(Singleton<JCCoreResource>.Instance.Dictionary["TransactionImportIntoTemplateButton"] as Style, InitializeTemplateFromTransactionCommand, BUIStrings.InitializeTemplateFromTransaction));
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
					// Created empty and left empty; this view adds no right-side actions.
					m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();
				}
				return m_RightToolbarItems;
			}
		}
		public ICommand InitializeTemplateFromTransactionCommand
		{
			get
			{
				if (m_InitializeTemplateFromTransactionCommand == null)
				{
					m_InitializeTemplateFromTransactionCommand = new RelayCommand(delegate (object x)
					{
						InitializeTemplateFromTransaction();
					}, delegate (object x)
					{
						// Unavailable whenever the view is read-only.
						return !IsModeConsultationOnly;
					});
				}
				return m_InitializeTemplateFromTransactionCommand;
			}
		}

		private void InitializeTemplateFromTransaction()
		{
			var criteria = new Criteria();
			// Only ledger transactions with TransType 20 are offered as import sources.
			criteria.Add(new Criterion(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.TransType, 20));

			var view = new IndexedGLTransactionCollectionView(criteria, Context, null, false);

			view.CloseOnSelect = true;

			view.ContainerManager.CanCloseParentWindow = true;

			// Started without awaiting, immediately before the modal is shown.
			view.InitializeAsync();

			// Nothing is imported unless the picker returns true.
			if (view.ShowDialog())
			{
				var transaction = view.GetSelectedTransaction();

				// Copies the chosen transaction into the template, then raises a change
				// notification named InitializeTemplateFromTransaction.
				TemplateModel.ImportTemplateFromGLTransaction(transaction);

				NotifyPropertyChanged("InitializeTemplateFromTransaction");
			}
		}
	}
}
