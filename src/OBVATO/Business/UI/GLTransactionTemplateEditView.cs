/*
 * Edits a general-ledger transaction template in a modal window, with GLTransactionTemplateControl
 * bound to this view. The template's postings are edited through a GLPostingTemplateCollectionView
 * built on first read, and the typed template is cached in m_Template. DetachModel drops both and
 * resets two localizable string lists, so a later model starts fresh. Save, save-and-create and
 * cancel are blocked in read-only mode, while delete needs its own permission level. The left
 * toolbar offers one action that picks an existing ledger transaction and copies it into the
 * template.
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
    public class GLTransactionTemplateEditView : BusinessObjectEditView,IJCToolbarMenu
    {
		private ICSRHandler m_CSRHandler;
		private ObservableCollection<IJCExecutableItem> m_RightToolbarItems = null;
		private ObservableCollection<IJCExecutableItem> m_LeftToolbarItems = null;
		private GLTransactionTemplateModel m_Template;
		private GLPostingTemplateCollectionView m_PostingCollectionView;
		private ICommand m_InitializeTemplateFromTransactionCommand;
		public GLTransactionTemplateEditView(GLTransactionTemplateModel template, Context context = null, JCContainerManager containerManager = null) :
            base(template, context, containerManager)
        {
			ModelUniqueTag = "GLTransactionTemplateEditView";
		}

		public bool ShowDialog()
        {
            // Set before the modal opens, so it is in effect for the whole dialog.
            ContainerManager.CanCloseParentWindow = true;
			JCEmptyWindow w = new JCEmptyWindow { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["TransactionTemplateIcon"] as Style };
            var result = ContainerManager.ShowModal(w, FinanceStrings.GLTransactionTemplateModalTitle, ControlView, this);
            return result;
        }

		public GLPostingTemplateCollectionView PostingCollectionView
		{
			get
			{
				if (m_PostingCollectionView == null)
				{
					// Built over the template's own Postings; context and container manager are
					// left at their null defaults.
					m_PostingCollectionView = new GLPostingTemplateCollectionView(TemplateModel.Postings, TemplateModel);
				}

				return m_PostingCollectionView;
			}
		}

		public bool IsModeConsultationOnly
		{
			get
			{
				// Not cached: each read repeats the check for access level 2 on the
				// template-management feature.
				return !Singleton<PermissionManager>.Instance.HasAccess(FeatureIds.LedgerManageFinanceTemplate, 2, Context);
			}
		}
		public ICSRHandler CSRHandler
		{
			get
			{
				if (m_CSRHandler == null)
				{
					// Created on first read unless a handler was assigned through the setter
					// first.
					m_CSRHandler = new ValriRio.CSRHandler(Context);
				}

				return m_CSRHandler;
			}
			set
			{
				// Notifies only when the handler actually changes.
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
			// A null property name is the INotifyPropertyChanged convention for all properties, so
			// every binding on the view re-reads against the newly attached model.
			NotifyPropertyChanged(null);
		}
		protected override void DetachModel()
		{
			base.DetachModel();

			// Cleared so TemplateModel casts the next Model instead of returning the detached one.
			m_Template = null;

			if (m_PostingCollectionView != null)
			{
				m_PostingCollectionView.DetachCollection();
				m_PostingCollectionView = null;
			}

			// Resets the two named lists in LocalizableStringManager for this Context once the
			// template is released.
			Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_name", Context);
			Singleton<LocalizableStringManager>.Instance.ResetStringList("financial_model_description", Context);
		}
		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement c = new GLTransactionTemplateControl();
			c.DataContext = this;

			return c;
		}
		protected override bool CanExecuteCancelCommand(object parameter)
		{
			// Cancel, save-and-create and save each also require IsModeConsultationOnly to be
			// false.
			return base.CanExecuteCancelCommand(parameter) && !IsModeConsultationOnly;
		}
		protected override bool CanExecuteDeleteCommand(object parameter)
		{
			// Delete does not depend on IsModeConsultationOnly; it needs access level 4 on the
			// same feature, so a user may hold either right without the other.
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
		public GLTransactionTemplateModel TemplateModel
		{
			get
			{
				if (m_Template == null)
				{
					// The cast gives null when Model is some other type, and a null result is not
					// cached, so the cast is tried again on the next read.
					m_Template = Model as GLTransactionTemplateModel;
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
					// The single left-toolbar entry is bound to
					// InitializeTemplateFromTransactionCommand, so its enabled state follows that
					// command's read-only check.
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
					// Created empty; no right-side actions are ever added here.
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
						// The import action is disabled whenever the view is read-only.
						return !IsModeConsultationOnly;
					});
				}
				return m_InitializeTemplateFromTransactionCommand;
			}
		}

		private void InitializeTemplateFromTransaction()
		{
			var criteria = new Criteria();
			// The picker offers only ledger transactions whose TransType equals 2.
			criteria.Add(new Criterion(IndexedDataEntity.GLTransaction, IndexedGLTransactionAttributes.TransType, 2));

			var view = new IndexedGLTransactionCollectionView(criteria, Context, null, false);

			view.CloseOnSelect = true;

			view.ContainerManager.CanCloseParentWindow = true;

			// Called without awaiting, just before the modal is shown.
			view.InitializeAsync();

			// Only a true dialog result leads to an import; otherwise the template is left
			// untouched.
			if (view.ShowDialog())
			{
				var transaction = view.GetSelectedTransaction();

				// Copies the chosen transaction into the template, then raises a change
				// notification under the name InitializeTemplateFromTransaction.
				TemplateModel.ImportTemplateFromGLTransaction(transaction);

				NotifyPropertyChanged("InitializeTemplateFromTransaction");
			}
		}
	}
}
