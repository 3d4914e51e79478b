/*
 * Edits a supplier in a modal window, adding supplier-specific behaviour to
 * BusinessObjectEditView: responsible and respondent pickers, general-ledger account lookup,
 * emails, automatic numbering and delete rules. The window's status bar binds to
 * Model.TrackingInfo, and the control built in GetDefaultControl binds to this view.
 * PermissionManager checks decide consultation-only mode and whether delete is allowed.
 * AttachModel and DetachModel keep the cached emails view matched to whichever model the base
 * class attaches.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections.ObjectModel;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Business.Model;

namespace OBVATO.Business.UI
{
	public class SupplierEditView : BusinessObjectEditView, IJCToolbarMenu
	{
		ObservableCollection<IJCExecutableItem> m_LeftToolbarItems;
		ObservableCollection<IJCExecutableItem> m_RightToolbarItems;
		ICommand m_SelectResponsible;
		ICommand m_SelectRespondant;

		EmailRefCollectionView m_EmailsCollectionView;

		/// <summary>
		/// Read once in the constructor, so the delete command reflects the permission as it was
		/// when the view was created.
		/// </summary>
		bool m_CanDeleteSupplierAccess;

		public SupplierEditView(SupplierModel supplier, Context context = null, JCContainerManager containerManager = null) 
			: base(supplier, context, containerManager)
		{
			m_CanDeleteSupplierAccess = Singleton<PermissionManager>.Instance.HasAccess(-228, 4, Context);
		}

		public bool ShowDialog()
		{
			JCCoreWindow win = new JCEmptyWindow()
			{
				Width = 600,
				Height = 600,
				JCIconPath = (Singleton<JCCoreResource>.Instance.Dictionary["FournisseurIcon"] as Style)
			};

			var binding = new Binding();
			binding.Source = this;
			binding.Path = new System.Windows.PropertyPath("Model.TrackingInfo");
			binding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

			BindingOperations.SetBinding(win, JCCoreWindow.JCStatusBarProperty, binding);

			// The title includes the supplier's actor name. The return value is whatever ShowModal
			// returns for the container.
			return ContainerManager.ShowModal(win, string.Format(BUIStrings.SupplierCardModalTitle, Supplier.ActorName), ControlView, this);
		}

		/// <summary>
		/// True when the user lacks the edit permission. Unlike the delete permission, this is
		/// checked again on every read.
		/// </summary>
		public bool IsModeConsultationOnly
		{
			get { return !Singleton<PermissionManager>.Instance.HasAccess(-228, 2, Context); }
		}
		
		#region Commands
		
		public ICommand SetResponsibleCommand
		{
			get
			{
				if(m_SelectResponsible == null)
				{
					m_SelectResponsible = new RelayCommand((x) =>
					{
						ExecuteSetResponsibleCommand();
					});
				}
				return m_SelectResponsible;
			}
		}

		public ICommand SetRespondentCommand
		{
			get
			{
				if (m_SelectRespondant == null)
				{
					m_SelectRespondant = new RelayCommand((x) =>
					{
						ExecuteSetRespondentCommand();
					});
				}
				return m_SelectRespondant;
			}
		}

		ICommand m_SearchCompteGrandLivreCommand;
		ICommand m_ListCompteGrandLivreCommand;

		#endregion

		#region Properties

		public EmailRefCollectionView EmailsCollectionView
		{
			get
			{
				if (m_EmailsCollectionView == null)
				{
					m_EmailsCollectionView = new EmailRefCollectionView(this.Supplier.Emails);
				}
				return m_EmailsCollectionView;
			}
		}

		#endregion

		#region IJCToolbarMenu Members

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
					m_RightToolbarItems.Add(GetDeleteToolbarItemModel());
				}
				return m_RightToolbarItems;
			}
		}

		public System.Collections.Generic.IEnumerable<Address> AvailableAddresses
		{
			get { return this.Supplier.ActorAddresses; }
		}

		#endregion

		#region Base overrides

		protected override void AttachModel()
		{
			base.AttachModel();
			// After the base class attaches a model, bindings re-read the emails view and the
			// addresses. DetachModel left the emails view null, so it is rebuilt over the new
			// supplier's emails.
			NotifyPropertyChanged("EmailsCollectionView");
			NotifyPropertyChanged("NoteCollectionView");
			NotifyPropertyChanged("AvailableAddresses");
		}

		protected override void DetachModel()
		{
			base.DetachModel();

			if (m_EmailsCollectionView != null)
			{
				m_EmailsCollectionView.DetachCollection();
				m_EmailsCollectionView = null;
			}
		}

		protected override FrameworkElement GetDefaultControl()
		{
			FrameworkElement control = new SupplierEditControl();

			control.DataContext = this;

			return control;
		}

		protected override bool CanExecuteDeleteCommand(object parameter)
		{
			return base.CanExecuteDeleteCommand(parameter) && Supplier.AllowDelete && m_CanDeleteSupplierAccess;
		}

		protected override void ExecuteDeleteCommand(object parameter)
		{
			// A supplier that was never saved is simply discarded: m_SupressDirtyNotification is
			// set and the window closes with false, without confirmation.
			if (Supplier.IsNew)
			{
				m_SupressDirtyNotification = true;
				ContainerManager.CloseContainer(false);
			}
			else
			{
				if (JCMsgBox.ShowYesNo(BUIStrings.ConfirmSupplierDelete, MessageBoxYesNoAction.No) == MessageBoxResult.Yes)
				{
					// The flag is saved and restored around the base delete, so it stays set only
					// for the duration of that call.
					var supress = m_SupressDirtyNotification;
					m_SupressDirtyNotification = true;
					base.ExecuteDeleteCommand(parameter);
					m_SupressDirtyNotification = supress;
				}
			}
		}
		#endregion

		#region Private methods

		protected SupplierModel Supplier { get { return Model as SupplierModel; } }

		private void ExecuteSetResponsibleCommand()
		{
			// Only employees are accepted. If BTActor.IsEmploye rejects the picked actor, an error
			// is shown and the responsible stays unchanged.
			Actor employee = ActorHelper.LookForSimilarActor(Context, string.Empty, ActorType.Physical, "systemroles:" + OBVATO.Classes.ActorPropIds.Employee, true);

			if (employee != null)
			{
				if (!BTActor.IsEmploye(employee))
				{
					JCMsgBox.ShowError(ModelStrings.AddEmployeeClientCardError);
					return;
				}
				Supplier.ResponsibleId = employee.Id;
				Supplier.ResponsibleName = employee.DisplayName;
			}
		}

		private void ExecuteSetRespondentCommand()
		{
			var actor = ActorHelper.SelectActor(Context, ActorMenuType.PhysicalActor);

			if (actor != null)
			{
				Supplier.RespondentId = actor.Id;
				Supplier.RespondentName = actor.DisplayName;
			}
		}

		protected override bool ExecuteSaveCommand(object parameter)
		{
			// IsNew is captured before saving, so the check below refers to the supplier's state
			// before the save. After a successful save of a new, automatically numbered supplier
			// whose previewed number differs from the assigned one, the user is shown both
			// numbers.
			var isNew = Supplier.IsNew;

			var result = base.ExecuteSaveCommand(parameter);
			
			if (result && isNew && Supplier.AutomaticNumbering && Supplier.PeekNumber != Supplier.Number)
			{
				JCMsgBox.ShowInfo(string.Format(BUIStrings.SupplierNewAutomaticNumber, Supplier.PeekNumber, Supplier.Number));
			}
			
			return result;
		}

		#endregion

		#region Public properties

		public ICommand SearchCompteGrandLivreCommand
		{
			get
			{
				if (m_SearchCompteGrandLivreCommand == null)
				{
					m_SearchCompteGrandLivreCommand = new RelayCommand((x) =>
					{
						SetGLAccount(x as JCObjectDependancySelectionControl.CommandParameter);
					});
				}
				return m_SearchCompteGrandLivreCommand;
			}
		}

		public ICommand ListCompteGrandLivreCommand
		{
			get
			{
				if (m_ListCompteGrandLivreCommand == null)
				{
					m_ListCompteGrandLivreCommand = new RelayCommand((x) =>
					{
						SetGLAccount(x as JCObjectDependancySelectionControl.CommandParameter, false);
					});
				}
				return m_ListCompteGrandLivreCommand;
			}
		}

		#endregion

		#region Private methods

		/// <summary>
		/// With removeRefOnEmpty, an empty search clears the account link. Otherwise a liability
		/// account matching the search is looked up; the list command passes false, so an empty
		/// search still runs the lookup. A null result leaves the current account unchanged.
		/// </summary>
		private void SetGLAccount(JCObjectDependancySelectionControl.CommandParameter param, bool removeRefOnEmpty = true)
		{
			string search = param.SearchString;
			if (!string.IsNullOrEmpty(search) || !removeRefOnEmpty)
			{
				GLAccount account = LedgerHelper.LookForSimilarGLAccountNumber(this.Context, search, new GLAccountCategory[] { GLAccountCategory.Liability }, null, true, true);
				if (account != null)
				{
					if (Supplier.GLAccountId != account.Id)
					{
						Supplier.GLAccountId = account.Id;
					}
				}
			}
			else
			{
				this.Supplier.GLAccountId = null;
			}
		}
		#endregion

		#region set number

		ICommand m_ResetNumber;
		public ICommand ResetNumber
		{
			get
			{
				if (m_ResetNumber == null)
				{
					m_ResetNumber = new NamedRelayCommand(BUIStrings.TxtUseAutomaticNumber, ExecuteResetNumber, CanExecuteResetNumber);
				}
				return m_ResetNumber;
			}
		}

		private void ExecuteResetNumber(object parameter)
		{
			Supplier.Number = null;
		}

		/// <summary>
		/// Reset is offered only for a new supplier with manual numbering. Clearing Number is the
		/// whole reset.
		/// </summary>
		private bool CanExecuteResetNumber(object parameter)
		{
			return Supplier != null && Supplier.IsNew && !Supplier.AutomaticNumbering;
		}

		#endregion
	}
}
