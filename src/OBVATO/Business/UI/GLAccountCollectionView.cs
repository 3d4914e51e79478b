/*
 * A list screen for general ledger accounts, optionally restricted to trust accounts, with
 * columns, filters, debit and credit footer totals, toolbar commands and two account reports. The
 * totals are recomputed from the filtered view and re-announced whenever the collection or a
 * custom filter changes. The report commands are created when the left toolbar is first read, and
 * a drop-down button built here binds to them. Both reports act on the selected accounts when
 * there are any, otherwise on every account the view shows.
 */
using OBVATO.Business.Model;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Locking;
using OBVATO.Core.UI;
using OBVATO.Reporting;
using OBVATO.Reporting.BusinessTools;
using OBVATO.Reporting.Builder;
using OBVATO.Reporting.UI;
using OBVATO.Utilities;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.Utils;
using OBVATO.Reporting.UI;
using OBVATO.Utilities.Extensions;
using OBVATO.Classes;

namespace OBVATO.Business.UI
{
	internal class GLAccountCollectionView : JCBusinessObjectCollectionView<GLAccount>, IJCToolbarMenu
	{
		private bool m_ForTrustAccounts;

		GLAccountPreviewView m_AccountPreviewView;

		private ObservableCollection<NamedRelayCommand> m_ReportCommands;
		private ICommand m_FirstReportCommand;

		/// <summary>
		/// The debit and credit columns exist only when displayDebitCredit is true. Their footers
		/// bind by name to TotalDebit and TotalCredit on this object, so renaming those properties
		/// breaks the footers.
		/// </summary>
		public GLAccountCollectionView(ObservableCollection<GLAccount> collection, Context context = null, bool forTrustAccount = false, bool displayDebitCredit = true, JCContainerManager containerManager = null) : base(collection, false,  context, containerManager)
		{
			ForTrustAccounts = forTrustAccount;

			ModelUniqueTag = nameof(GLAccountCollectionView);

			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtNumber, nameof(GLAccount.Number)) { IsReadOnly = true, IsSortable = true, Width = 100 });
			ColumnDefinitions.Add(new JCEnumColumnDefinition(BUIStrings.GLAccountCatgeory, nameof(GLAccount.Category), typeof(GLAccountCategory)) { IsReadOnly = true, IsSortable = true, Width = 100, NameFunc = () => BUIStrings.GLAccountCatgeory });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDescription, nameof(GLAccount.Name)) { IsReadOnly = true, IsSortable = true, Width = 250 });
			if (displayDebitCredit)
			{
				ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.LedgerPostingDebit, nameof(GLAccount.TotalDebit)) { IsReadOnly = true, IsSortable = true, Width = 150, StringFormat = "0.00##", FooterBindingName = nameof(TotalDebit), FooterStringFormat = "0.00##", HorizontalAlignment = HorizontalAlignment.Right });
				ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.LedgerPostingCredit, nameof(GLAccount.TotalCredit)) { IsReadOnly = true, IsSortable = true, Width = 150, StringFormat = "0.00##", FooterBindingName = nameof(TotalCredit), FooterStringFormat = "0.00##", HorizontalAlignment = HorizontalAlignment.Right });
			}

			// Filtres personnalisés
			InitializeCustomFilters(typeof(GLAccount));
			// The category and subcategory filters group accounts by the integer value of the enum
			// and label each group with the enum's description text.
			var filter1 = new JCDelegateFilter(BUIStrings.GLAccountCatgeory, x => (int)(((GLAccount)x).Category),
				(item, value) => EnumExtension.GetEnumDescription((((GLAccount)item).Category))){ NameFunc = () => BUIStrings.GLAccountCatgeory, };
			CustomFilters.Add(filter1);

			var filter2 = new JCDelegateFilter(BUIStrings.GLAccountSubCatgeory, x => (int)(((GLAccount)x).SubCategory),
				(item, value) => EnumExtension.GetEnumDescription((((GLAccount)item).SubCategory))){ NameFunc = () => BUIStrings.GLAccountSubCatgeory, };
			CustomFilters.Add(filter2);

			// Accounts are keyed "true" when inactive and "false" otherwise, and the label is
			// inverted: an inactive account shows under No, an active one under Yes.
			var filter3 = new JCDelegateFilter(ModelStrings.GLAccountDisponibilityFilterName,
				x => ((GLAccount)x).IsInactive ? "true" : "false",
				(item, value) => value == "true" ? UIStrings.BtnNo : UIStrings.BtnYes) {NameFunc = () => ModelStrings.GLAccountDisponibilityFilterName,};
			this.CustomFilters.Add(filter3);

			// Preselects the disponibility filter with a "name:value" string whose value is the
			// converter's text for false.
			InitSelection(string.Format("{0}:{1}", ModelStrings.GLAccountDisponibilityFilterName, (new JCBooleanToStringConverter(true).Convert(false, typeof(bool), null, Context.Culture))), cumulateFilters: true);

			IsFooterVisible = true;
			AllowSelectionMultiple = true;
		}

		public bool ForTrustAccounts
		{
			get { return m_ForTrustAccounts; }
			set
			{
				if (m_ForTrustAccounts != value)
				{
					m_ForTrustAccounts = value;
					NotifyPropertyChanged("ForTrustAccounts");
				}
			}
		}

		public decimal TotalDebit
		{
			get
			{
				// Sums over CollectionView, so only accounts passing the current filters count,
				// and a null total counts as zero. For debits of 10.50, null and 4, the footer
				// shows 14.50.
				return CollectionView.Cast<GLAccount>().Sum(x => (decimal)(x.TotalDebit ?? 0));
			}
		}

		public decimal TotalCredit
		{
			get
			{
				return CollectionView.Cast<GLAccount>().Sum(x => (decimal)(x.TotalCredit ?? 0));
			}
		}

		public override void AttachCollection()
		{
			base.AttachCollection();

			if (CollectionView != null)
			{
				// Sorting is added after the base attach, because CollectionView can still be null
				// before it.
				CollectionView.SortDescriptions.Add(new System.ComponentModel.SortDescription(nameof(GLAccount.Number), System.ComponentModel.ListSortDirection.Ascending));
			}
		}

		public override void DetachCollection()
		{
			base.DetachCollection();
		}
		
		private void RefreshTotals()
		{
			NotifyPropertyChanged(nameof(TotalDebit));
			NotifyPropertyChanged(nameof(TotalCredit));
		}

		public bool ShowDialog()
		{
			var window = new JCEmptyWindow { JCIconPath = JCCoreResource.Instance.Dictionary["ComptabiliteIcon"] as Style };
			// The window title depends on ForTrustAccounts. The return value is whatever the
			// container manager's modal call returns.
			return ContainerManager.ShowModal(window, ForTrustAccounts ? BUIStrings.TxtAccountTrustMenu : BUIStrings.TxtAccountMenu, ControlView, this);
		}

		public override ObservableCollection<IJCExecutableItem> LeftToolbarItems
		{
			get
			{
				// Built once on first read. It also creates ReportCommands, which the report
				// drop-down binds to, so the report menu stays empty until this getter has run.
				if (m_LeftToolbarItems == null)
				{
					m_LeftToolbarItems = new ObservableCollection<IJCExecutableItem>();

					ReportCommands = new ObservableCollection<NamedRelayCommand>();


					ReportCommands.Add(new NamedRelayCommand(BUIStrings.AccountListReportLink, x =>
					{
						ShowAccountListReport();
					}));


					ReportCommands.Add(new NamedRelayCommand(BUIStrings.AccountDetailedListReportLink, x =>
					{
						ShowAccountListDetailedReport();
					}));

					AddExportToExcelToolbarButton();

					m_LeftToolbarItems.Add(new JCStandardToolbarItemModel(GetReportsCommandButton(), null));
				}

				return m_LeftToolbarItems;
			}
		}

		public override ObservableCollection<IJCExecutableItem> RightToolbarItems
		{
			get
			{
				// Like the left toolbar, this is built once, holding add and edit buttons wired to
				// the base class commands.
				if (m_RightToolbarItems == null)
				{
					m_RightToolbarItems = new ObservableCollection<IJCExecutableItem>();

					m_RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["AddButton"] as Style, AddItemCommand, UIStrings.AddItemCommand, null));
					RightToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreResource.Instance.Dictionary["EditButton"] as Style, OpenItemCommand, UIStrings.ToolTipEdit, null));
				}
				return m_RightToolbarItems;
			}
		}

		protected override object GetId(object item)
		{
			return ((GLAccount)item).Id;
		}

		public override FrameworkElement SelectedItemPreviewControl { get
		{
			// The preview view is reused across selections, and only its model is replaced.
			if (SelectedItem != null)
			{
				m_SelectedItemPreviewControl = GetPreviewModel(SelectedItem as GLAccount).ControlView;
			}
			else
			{
				m_SelectedItemPreviewControl = null;
			}
			return m_SelectedItemPreviewControl;
		} 
		}

		protected override object CreateNewItem(object parameter)
		{
			GLAccount glAccount = new GLAccount(Context);

			// A new trust account starts as a liability of bank subcategory. Any other new account
			// starts as an asset with no subcategory.
			GLAccountCategory category = ForTrustAccounts ? GLAccountCategory.Liability : GLAccountCategory.Asset;
			GLAccountSubCategory subCategory = ForTrustAccounts ? GLAccountSubCategory.Bank : GLAccountSubCategory.NotDefined;

			var view = new GLAccountEditView(new GLAccountModel(glAccount) { Category = category, SubCategory = subCategory }, Context);
			// The tracker is cleared after the edit model has been created with those defaults.
			glAccount.Tracker.Clear();

			// An account is returned only when the dialog reports success and the account is
			// neither new nor deleted, meaning it was saved. Both branches detach the model from
			// the view.
			if (view.ShowDialog() && !glAccount.IsNew && !glAccount.IsDeleted)
			{
				view.Model = null;
				return glAccount;
			}
			else
			{
				view.Model = null;
				return null;
			}

		}

		protected override bool CanExecuteAddItem(object parameter)
		{
			if (base.CanExecuteAddItem(parameter))
			{
				// The feature checked depends on ForTrustAccounts, and both checks run only when
				// the base class allows adding.
				return (ForTrustAccounts  ? PermissionManager.Instance.HasAccess(FeatureIds.LedgerTrustAccount, 3, Context)
										: PermissionManager.Instance.HasAccess(FeatureIds.LedgerGLAccountFeature, 3, Context));
				
			}
			return false;
		}

		protected override void ExecuteOpenItem(object parameter)
		{
			// In selection mode, opening an item closes the container with true rather than
			// editing it.
			if (CloseOnSelect)
			{
				ContainerManager.CloseContainer(true);
			}
			else
			{
				if (SelectedItem != null)
				{
					var item = SelectedItem as GLAccount;


					LedgerHelper.EditGLAccount(item.Id, Context);

					// After the edit, the account is reloaded. If reloading does not return OK, or
					// the account is now deleted, it is dropped from the list instead of being
					// refreshed.
					if (item.Refresh() == Core.DataObjects.Status.OK && !item.IsDeleted)
						RefreshItem(item);
					else
					{
						RemoveItem(item);
					}



				}
			}
		}

		protected override bool CanExecuteDeleteItem(object parameter)
		{
			if (SelectedItem != null && SelectedItem is GLAccount)
			{
				// Deletion requires a selected GLAccount and the delete-level permission on
				// whichever feature ForTrustAccounts picks.
				return (ForTrustAccounts ? PermissionManager.Instance.HasAccess(FeatureIds.LedgerTrustAccount, 4, Context)
										: PermissionManager.Instance.HasAccess(FeatureIds.LedgerGLAccountFeature, 4, Context));
			}
			return false;
		}

		protected override void ExecuteDeleteItem(object parameter)
		{
			var account = new GLAccountModel(SelectedItem as GLAccount);

			// An account with transactions is never passed to the base delete. The user gets an
			// error and nothing changes.
			if (account.HaveTransactions)
			{
				JCMsgBox.ShowError("Impossible de supprimer ce grand livre car il possède une transaction");
				return;
			}

			base.ExecuteDeleteItem(parameter);
		}

		protected override void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(sender, e);

			NotifyPropertyChanged(nameof(TotalDebit));
			NotifyPropertyChanged(nameof(TotalCredit));
		}

		protected override void m_CustomFilters_FilterChanged(object sender, EventArgs e)
		{
			base.m_CustomFilters_FilterChanged(sender, e);

			// The delay continuation runs off the UI thread, so the notification is marshalled
			// back through the UI dispatcher before the footer bindings read CollectionView again.
			Task.Factory.Delay(100).ContinueWith((x) =>
			{
				JCUIDispatcher.ExecuteUI(() =>
				{
					NotifyPropertyChanged(nameof(TotalDebit));
					NotifyPropertyChanged(nameof(TotalCredit));
				});
			});
		}



		private GLAccountPreviewView GetPreviewModel(GLAccount account = null)
		{
			// The first call creates the preview from the account as it is. Later calls reload the
			// account before wrapping it in a new model. With a null account, the current preview
			// or null is returned unchanged.
			if (account != null)
			{
				if (m_AccountPreviewView == null)
				{
					m_AccountPreviewView = new GLAccountPreviewView(new GLAccountModel(account), Context);
				}
				else
				{
					account.Refresh();
					m_AccountPreviewView.Model = new GLAccountModel(account);
				}
			}

			return m_AccountPreviewView;
		}

		#region Commandes de rapports

		public ObservableCollection<NamedRelayCommand> ReportCommands
		{
			get { return m_ReportCommands; }

			set
			{
				if (m_ReportCommands != value)
				{
					m_ReportCommands = value;
					NotifyPropertyChanged("ReportCommands");
				}
			}
		}

		public ICommand FirstReportCommand
		{
			get
			{
				// Created lazily and kept. It runs the plain account list report, the same action
				// as the first entry in ReportCommands.
				if (m_FirstReportCommand == null)
				{
					m_FirstReportCommand = new RelayCommand(x =>
					{
						ShowAccountListReport();
					});
				}

				return m_FirstReportCommand;
			}
		}

		private void ShowAccountListReport()
		{
			// The report receives the ids from GetAccountIds, so the selection or the filtered
			// view decides which accounts it lists.
			GLAccountListReport report = new GLAccountListReport(Context, GetAccountIds());
			report.SubTitle = GetReportSubTitle(report);
			JCBusinessReportingHelper.ShowReport(report);
		}

		private void ShowAccountListDetailedReport()
		{
			GLAccountDetailsReport report = new GLAccountDetailsReport(Context, GetAccountIds());
			report.TrustAccountOnly = ForTrustAccounts;
			report.SubTitle = GetReportSubTitle(report);

			// The report's own parameter flags decide which fields the parameter dialog offers. If
			// the dialog is cancelled, no report is shown.
			var parameters = report.GetAvailableParams();
			var paramModel = new OBVATO.Business.Model.ReportParamsModel(Context, BTBuilder.CreateReportParams(Context, parameters, report.GetReportSystemId()), true);

			ReportParamsView reportView = new ReportParamsView(paramModel);
			if (reportView.ShowDialog()==false)
				return;

			// Dates are copied only when the report declares a date range parameter. Otherwise the
			// dialog's dates are ignored.
			if (parameters.HasFlag(ReportBuilderParams.DateRange))
				report.SetDatesParams(reportView.Model.StartDate, reportView.Model.EndDate);

			JCBusinessReportingHelper.ShowReport(report);
		}

		private void ShowBalanceVerificationReport()
		{
			TrialBalanceReport report = new TrialBalanceReport(Context);
			report.SubTitle = GetReportSubTitle(report);
			JCBusinessReportingHelper.ShowReport(report);
		}

		private string GetReportSubTitle(IReportBuilder report)
		{
			// The culture is switched to the report's language for the duration of the block, so
			// the subtitle text matches the report rather than the UI.
			using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, report.LanguageCode)))
			{
				// A non-empty selection takes precedence, and the subtitle then names it instead
				// of describing the active filters.
				if (SelectedItems.Any())
				{
					return ModelStrings.TxtFilterSelectedGLAccount;
				}
				else
				{
					return JCReportingHelper.GetFilterSubTitle(this.ShowFilterActive, this.Filter, this.CustomFilters, this.Collection);
				}
			}
		}

		private IEnumerable<int> GetAccountIds()
		{
			// Selected accounts take precedence. Without a selection, every account the view
			// passes is used in view order, which is Number ascending once attached. The result is
			// a deferred LINQ query, read when the report enumerates it.
			if (SelectedItems?.Any() ?? false)
			{
				return SelectedItems.Cast<GLAccount>().Select(x => x.Id);
			}
			else
			{
				return CollectionView.Cast<GLAccount>().Select(x => x.Id);
			}
		}

        private FrameworkElement GetReportsCommandButton()
        {
            JCDropDownButton dropDownBtn = new JCDropDownButton();

            // The main button runs FirstReportCommand and the drop-down lists ReportCommands. Both
            // are bindings resolved by name against this object, which is set as DataContext
            // below.
            dropDownBtn.SetBinding(JCDropDownButton.CommandProperty, new Binding(nameof(FirstReportCommand)));
            dropDownBtn.SetBinding(JCDropDownButton.CommandListProperty, new Binding(nameof(ReportCommands)));
            dropDownBtn.SetValue(FrameworkElement.ToolTipProperty, BUIStrings.ReportMenuTitle);
            dropDownBtn.SetResourceReference(JCDropDownButton.ButtonStyleProperty, "PrintPreviewButton");
            dropDownBtn.SetResourceReference(JCDropDownButton.DropButtonStyleProperty, "DropDownButton");
            dropDownBtn.SetValue(System.Windows.Controls.Control.BorderThicknessProperty, new Thickness(0));
            dropDownBtn.DataContext = this;
            return dropDownBtn;
        }

        #endregion
    }
}
