/*
 * Lists sub-ledger transactions from a virtualized collection whose base query is the preset
 * criteria built in the constructor, and keeps the footer totals in step with the rows shown.
 * After each refresh it reads the collection's current search string and filters and asks the
 * business layer, on a background task, for the aggregate over the same rows. The result is
 * assigned back on the UI thread, so the footer bindings of the three amount columns update. The
 * selection helpers turn the selected ids into loaded transactions, and the report command builds
 * a journal from the selected ids or from all of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core;
using OBVATO.Core.BusinessTools;
using OBVATO.Core.BusinessTools.Ledger;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.Utils;
using OBVATO.Reporting;
using OBVATO.Reporting.Builder;
using OBVATO.Utilities;

namespace OBVATO.Business.UI
{
	/// <summary>
	/// The sub-ledger transactions (invoices, payments, credit notes...) of all matters or of the
	/// matters given: a list with the totals of the rows shown in its footer, opening a transaction
	/// in its editor or, with CloseOnSelect, a picker. The client and supplier lists restrict it to
	/// their side.
	/// </summary>
	public class IndexedSubLedgerTransactionCollectionView : JCIndexedObjectCollectionView<IndexedObject<SubLedgerTransaction>>
	{
		/// <summary>
		/// Matters the list is limited to; null means all matters. Its length also decides which
		/// columns appear and which permission shows the footer, so it must be set before the
		/// columns are built.
		/// </summary>
		protected int[] m_MatterIds;
		/// <summary>
		/// Kept so InitializePresetCriteria, which a subclass may override, can rebuild from the
		/// caller's criteria; the same value also goes to the base constructor.
		/// </summary>
		private readonly ICriteria m_PreCriteria;
		/// <summary>
		/// Null until the first refresh that runs with the footer visible; it is assigned only
		/// through the private setter, so every change raises PropertyChanged for the footer
		/// bindings.
		/// </summary>
		private IndexedSubLedgerTransactionAggregate m_IndexedSubLedgerTransactionAggregate;
		/// <summary>
		/// Created on first read of SendToReportCommand and reused afterwards, so the toolbar
		/// button and any binding share one command.
		/// </summary>
		private ICommand m_SendToReportCommand;

		public IndexedSubLedgerTransactionCollectionView(ICriteria preCriteria, int[] matterIds, Context context, JCContainerManager containerManager = null, bool closeOnSelect = false)
			: base(preCriteria, context, containerManager, closeOnSelect)
		{
			// Both fields are assigned before InitializePresetCriteria reads them. Because that
			// virtual call is made from the constructor, an override in a subclass runs before the
			// subclass's own constructor body.
			m_PreCriteria = preCriteria;
			m_MatterIds = matterIds;
			// Used as the prefix of each column's UniqueTag in BuildColumnDefinitions.
			ModelUniqueTag = "IndexedSubLedgerTransactionCollectionView";
			InitializePresetCriteria();
		}

		/// <summary>
		/// The caller's criteria with the transactions of the matters given (all matters when none),
		/// draft expense accounts left out.
		/// </summary>
		protected virtual void InitializePresetCriteria()
		{
			// Parts are joined with And, so a row must match both the caller's criteria and the
			// matter restriction; with no pre-criteria only the restriction applies.
			Criteria criteria = new Criteria();
			if (m_PreCriteria != null)
				criteria.Add(m_PreCriteria, Criteria.LogicalOperartors.And);
			criteria.Add(BTSubLedgerTransaction.GetIndexedSubLedgerTransactionAdditionalCriteria(Context, m_MatterIds), Criteria.LogicalOperartors.And);
			// Both CreateCollection and the footer aggregate in OnCollectionRefreshed read this
			// value, so the list and its totals use the same rows.
			PresetCriteria = criteria;
		}

		#region Selection

		/// <summary>
		/// Modal when picking (true when a transaction was chosen); otherwise a window of its own.
		/// </summary>
		public bool ShowDialog()
		{
			JCEmptyWindow window = new JCEmptyWindow();
			// A null is stored when the dictionary entry is not a Style, because of the as cast.
			window.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["ComptabiliteIcon"] as Style;
			window.WindowState = WindowState.Maximized;
			// An empty or null Title falls back to the transaction menu label.
			string title = string.IsNullOrEmpty(Title) ? BUIStrings.TxtTransactionMenu : Title;
			if (CloseOnSelect)
			{
				// In picking mode the call blocks until the window closes and returns the
				// container's result; the collection is detached only after that.
				bool result = ContainerManager.ShowModal(window, title, ControlView, this);
				DetachCollection();
				return result;
			}

			// Non-modal mode returns at once and always gives true. The collection is kept while
			// the window is open and cleared only when it closes.
			ContainerManager.ShowNonModal(window, title, ControlView, this);
			window.Closed += new EventHandler((x, y) => Collection = null);
			return true;
		}

		public SubLedgerTransaction GetSelectedTransaction()
		{
			// An id of zero or below counts as no selection and gives null. Otherwise the
			// transaction is built by the SubLedgerTransactionCreator from the id alone, not taken
			// from the grid row.
			int id = GetSelectedId();
			return id > 0 ? Singleton<SubLedgerTransactionCreator>.Instance.Create(id, Context) : null;
		}

		public SubLedgerTransactionCollection GetSelectedTransactions()
		{
			// A collection is always returned; with nothing selected it stays empty and no query
			// is made.
			SubLedgerTransactionCollection transactions = new SubLedgerTransactionCollection(Context);
			int[] ids = GetSelectedIds();
			if (ids.Length > 0)
				transactions.Load(new Criterion(LedgerEntity.SubLedgerTransaction, StandardAttributes.Id, ids, Criterion.Operators.In));
			return transactions;
		}

		#endregion

		#region Collection

		protected override IList CreateCollection(Context context, ICriteria presetCriteria)
		{
			// The virtualized collection queries with the preset criteria passed in by the base
			// class.
			return new VirtualizedIndexedSubLedgerTransactionCollection(context, presetCriteria);
		}

		protected override FilterCollection CreateFilters(Context context)
		{
			return BTSubLedgerTransaction.CreateFilters(context);
		}

		/// <summary>
		/// The totals of the rows the list shows (same search words, filters and restriction).
		/// </summary>
		public IndexedSubLedgerTransactionAggregate IndexedSubLedgerTransactionAggregate
		{
			get { return m_IndexedSubLedgerTransactionAggregate; }
			private set
			{
				m_IndexedSubLedgerTransactionAggregate = value;
				NotifyPropertyChanged("IndexedSubLedgerTransactionAggregate");
			}
		}

		/// <summary>
		/// After each refresh the count and the footer totals are read again.
		/// </summary>
		protected override void OnCollectionRefreshed()
		{
			base.OnCollectionRefreshed();
			// IndexedObjects is captured once, so the task reads the search string and filters of
			// the collection that was just refreshed.
			VirtualizedObjectCollection<IndexedObject<SubLedgerTransaction>> transactions = IndexedObjects;
			// With the footer hidden no aggregate query is made, and the last aggregate stays as
			// it was.
			if (transactions != null && IsFooterVisible)
			{
				JCUIDispatcher.ExecuteTask(() =>
				{
					// The aggregate query runs off the UI thread; only the property assignment is
					// sent back to the UI thread, because it raises PropertyChanged.
					var aggregate = BTSubLedgerTransaction.GetTransactionsAggregate(Context, transactions.SearchString, transactions.Filters, PresetCriteria);
					JCUIDispatcher.ExecuteUI(() => IndexedSubLedgerTransactionAggregate = aggregate);
				});
			}
		}

		#endregion

		#region Commands

		protected override void ExecuteOpenItem(object parameter)
		{
			// Without a selection, opening does nothing.
			if (SelectedItems.Any())
			{
				// In picking mode, opening a row closes the container with true, which ends the
				// modal call in ShowDialog; GetSelectedTransaction then reads the choice.
				if (CloseOnSelect)
					ContainerManager.CloseContainer(true);
				else
					LedgerHelper.EditSubLedgerTransaction(GetSelectedId(), Context);
			}
		}

		protected override void BuildToolBar()
		{
			base.BuildToolBar();
			// Adds the report button to the left toolbar, bound to SendToReportCommand.
			LeftToolbarItems.Add(new JCStandardToolbarItemModel(JCCoreControl.ResourceDictionary["PrintPreviewButton"] as Style, SendToReportCommand, BUIStrings.ReportMenuTitle));
		}

		public ICommand SendToReportCommand
		{
			get
			{
				if (m_SendToReportCommand == null)
					m_SendToReportCommand = new RelayCommand(x => ExecuteSendToReportCommand(x), x => IsLoading == 0);
				return m_SendToReportCommand;
			}
		}

		/// <summary>
		/// The journal of the selected rows, or of every row of the list when none is selected.
		/// </summary>
		protected virtual void ExecuteSendToReportCommand(object parameter)
		{
			IEnumerable<int> ids = SelectedItems.Any() ? GetSelectedIds() : GetAllIds();
			ARJournalDetailReport reportBuilder = new ARJournalDetailReport(Context, ids);
			// The subtitle is built under the culture of the report's language, so its strings
			// come out in that language. ShowReport runs after the override is disposed.
			using (new OverrideCurrentUICulture(ContextCultureInfoHelper.CreateCulture(Context, reportBuilder.LanguageCode)))
			{
				reportBuilder.SubTitle = SelectedItems.Any()
					? ModelStrings.TxtFilterSelectedActivity
					: Reporting.UI.JCReportingHelper.GetFilterSubTitle(ShowFilterActive, Filter, ReCreateFilters(Context));
			}
			JCBusinessReportingHelper.ShowReport(reportBuilder);
		}

		#endregion

		#region Columns

		protected override void BuildColumnDefinitions()
		{
			// The footer appears only when the user holds the permission picked here: one id when
			// exactly one matter is given, another id otherwise. When it is hidden,
			// OnCollectionRefreshed computes no totals.
			IsFooterVisible = PermissionManager.Instance.HasAccess(m_MatterIds != null && m_MatterIds.Length == 1 ? -1347 : -1346, 1, Context);
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtId, "Data.Id") { IsReadOnly = true, IsSortable = true });
			// The matter and client columns appear only when all matters or several are listed;
			// for a single matter every row would show the same values.
			if (m_MatterIds == null || m_MatterIds.Length > 1)
			{
				ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtMatter, "Data.MatterNumber") { IsReadOnly = true, IsSortable = true, Width = 100, UniqueTag = ModelUniqueTag + ".MatterNumber" });
				ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtClient, "Data.ActorName") { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".ActorName" });
			}
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtDate, "Data.Date") { IsReadOnly = true, IsSortable = true, Width = 100, UniqueTag = ModelUniqueTag + ".Date", Converter = new JCDateConverter() });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtNumber, "Data.Number") { IsReadOnly = true, IsSortable = true, Width = 100, UniqueTag = ModelUniqueTag + ".Number" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtReference, "Data.Reference") { IsReadOnly = true, IsSortable = true, UniqueTag = ModelUniqueTag + ".Reference" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(UIStrings.TxtTypeGeneral, "Data.Type") { IsReadOnly = true, IsSortable = true, Converter = new JCEnumConverter(), UniqueTag = ModelUniqueTag + ".Type" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtColPaymentMode, "Data.PaymentMode") { IsReadOnly = true, IsSortable = true, Converter = new JCEnumConverter(), UniqueTag = ModelUniqueTag + ".PaymentMode" });
			// The footers bind to the aggregate's sums by string path, so renaming SumBillable,
			// SumCashing or SumBalance breaks the footer at run time without any compile error.
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.FacturationClientTitle, "Data.Billing") { IsReadOnly = true, IsSortable = true, StringFormat = "N2", HorizontalAlignment = HorizontalAlignment.Right, FooterBindingName = "IndexedSubLedgerTransactionAggregate.SumBillable", FooterStringFormat = "N2", UniqueTag = ModelUniqueTag + ".Billing" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtColPayment, "Data.Cashing") { IsReadOnly = true, IsSortable = true, StringFormat = "N2", HorizontalAlignment = HorizontalAlignment.Right, FooterBindingName = "IndexedSubLedgerTransactionAggregate.SumCashing", FooterStringFormat = "N2", UniqueTag = ModelUniqueTag + ".Cashing" });
			ColumnDefinitions.Add(new JCTextColumnDefinition(BUIStrings.TxtColBalance, "Data.Balance") { IsReadOnly = true, IsSortable = true, StringFormat = "N2", HorizontalAlignment = HorizontalAlignment.Right, FooterBindingName = "IndexedSubLedgerTransactionAggregate.SumBalance", FooterStringFormat = "N2", UniqueTag = ModelUniqueTag + ".Balance" });
		}

		#endregion
	}
}
