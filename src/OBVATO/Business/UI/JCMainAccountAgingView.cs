/*
 * Hosts up to four account-aging report views and switches between them through one selected view
 * type. Each child view is built lazily on first access, seeded with the limit date, the allowed
 * view types and the current selection, and starts its data query at once. Selection flows both
 * ways: setting SelectedView pushes it into every child already built, and a child changing its
 * own selection sets SelectedView back. Changing the limit date detaches and drops all children so
 * they are rebuilt for the new date, and the report date command lets the user pick that date in a
 * dialog.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;

namespace OBVATO.Business.UI
{
	public class JCMainAccountAgingView : JCCoreView
	{

		#region Constructors

		public JCMainAccountAgingView(bool supplierOnly, AccountAgingViewType[] viewTypes, Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false, bool allowMultipleSelections = false)
			: base(context, containerManager)
		{
			m_SupplierOnly = supplierOnly;
			m_ViewTypes = viewTypes;
			// viewTypes must hold at least one entry, since a null or empty array throws here. Its
			// first entry is the initial view, and LimitDate starts at today.
			m_SelectedView = viewTypes[0];
			m_CloseOnSelect = closeOnSelect;
			m_AllowMultipleSelections = allowMultipleSelections;
			this.LimitDate = DateTime.Today;

		}

		public JCMainAccountAgingView(int[] matterIds, bool supplierOnly, AccountAgingViewType[] viewTypes, Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false, bool allowMultipleSelections = false)
			: this(supplierOnly, viewTypes, context, containerManager, closeOnSelect, allowMultipleSelections)
		{
			// Matter ids are stored after the chained constructor runs. No child exists yet at
			// that point, so every child built later receives them.
			m_MatterIds = matterIds;
		}

		#endregion

		#region Properties

		public FrameworkElement SelectedControlView
		{
			get
			{
				// Reading this builds the matching child on demand. Clients and Suppliers share
				// one child, as do ERC and ERS, and any other value yields no control.
				switch(SelectedView)
				{
					case AccountAgingViewType.Matters:
						return AgingMatter.ControlView;
					case AccountAgingViewType.Clients:
					case AccountAgingViewType.Suppliers:
						return AgingClient.ControlView;
					case AccountAgingViewType.ERC:
					case AccountAgingViewType.ERS:
						return AgingERC.ControlView;
					case AccountAgingViewType.ERD:
						return AgingERD.ControlView;
					default:
						return null;
				}
			}
		}

		public AccountAgingReportView AgingMatter
		{
			get
			{
				if (m_AgingMatter == null)
				{
					m_AgingMatter = InitAccountAgingReportView(AccountAgingReportType.Matter);
				}
				return m_AgingMatter;
			}
		}

		public AccountAgingReportView AgingClient
		{
			get
			{
				if (m_AgingClient == null)
				{
					m_AgingClient = InitAccountAgingReportView(AccountAgingReportType.Client);
				}
				return m_AgingClient;
			}
		}

		public AccountAgingReportView AgingERC
		{
			get
			{
				if (m_AgingERC == null)
				{
					m_AgingERC = InitAccountAgingReportView(AccountAgingReportType.ERC);
				}
				return m_AgingERC;
			}
		}

		public AccountAgingReportView AgingERD
		{
			get
			{
				if (m_AgingERD == null)
				{
					m_AgingERD = InitAccountAgingReportView(AccountAgingReportType.ERD);
				}
				return m_AgingERD;
			}
		}


		public AccountAgingViewType SelectedView
		{
			get { return m_SelectedView; }
			set
			{
				if (m_SelectedView != value)
				{
					m_SelectedView = value;

					// the setter below will trigger PropertyChanged and doubling this one
					// while it is not required
					m_SelectedViewChangedPaused = true;

					// Only children already built are updated; children built later read
					// SelectedView when they are created.
					if (m_AgingMatter != null)
					{
						m_AgingMatter.SelectedExternalView = m_SelectedView;
					}
					if (m_AgingClient != null)
					{
						m_AgingClient.SelectedExternalView = m_SelectedView;
					}
					if (m_AgingERC != null)
					{
						m_AgingERC.SelectedExternalView = m_SelectedView;
					}
					if (m_AgingERD != null)
					{
						m_AgingERD.SelectedExternalView = m_SelectedView;
					}

					// The flag is cleared before notifying, so a later selection change coming
					// from a child is applied again.
					m_SelectedViewChangedPaused = false;
					NotifyPropertyChanged("SelectedView");
					NotifyPropertyChanged("SelectedControlView");
				}
			}
		}

		public DateTime? LimitDate
		{
			get { return m_LimitDate; }
			set
			{
				if (m_LimitDate != value)
				{
					m_LimitDate = value;
					// Old children are detached and discarded rather than updated. Because
					// SelectedControlView is then notified, the shown child is rebuilt with the
					// new date and a fresh query.
					DetachCollections();

					m_AgingMatter = null;
					m_AgingClient = null;
					m_AgingERC = null;
					m_AgingERD = null;

					NotifyPropertyChanged("LimitDate");
					NotifyPropertyChanged("SelectedControlView");
					NotifyPropertyChanged("Title");
				}
			}
		}


		public new string Title
		{
			get
			{
				// Appends the date range ending at the limit date (today when unset), wrapped in
				// parentheses, to the base title.
				return base.Title +
					Reporting.BusinessTools.BTRpData.GetDateRangeString(new Utilities.Helpers.DateRange(null, this.LimitDate ?? DateTime.Today), " (", ")");
			}
			set
			{
				if (base.Title != value)
				{
					base.Title = value;
					NotifyPropertyChanged("Title");
				}
			}
		}
		#endregion

		#region Method

		protected AccountAgingReportView InitAccountAgingReportView(AccountAgingReportType viewType)
		{
			AccountAgingReportView view = new AccountAgingReportView(this.m_MatterIds, this.m_SupplierOnly, viewType, this.Context, this.ContainerManager, this.m_CloseOnSelect);

			view.LimitDate = this.LimitDate;
			view.AllowSelectionMultiple = this.m_AllowMultipleSelections;
			// Every child offers all allowed view types as its switchable external views.
			view.ExternalViews.AddRange(m_ViewTypes.Cast<Enum>());
			view.SelectedExternalView = this.SelectedView;
			view.ReportDateCommand = this.ReportDateCommand;

			// The lambda reads the child's selection when the event fires, not when it is
			// subscribed.
			view.PropertyChanged +=
				(x, y) => SelectedView_PropertyChanged(view.SelectedExternalView, y);

			//--- initial grid data query
			view.InitializeAsync();

			return view;
		}


		protected override FrameworkElement GetDefaultControl()
		{
			return new JCMultipleViewControl() { DataContext = this };
		}

		private void SelectedView_PropertyChanged(Enum selectedView, PropertyChangedEventArgs e)
		{
			// While SelectedView is pushing a value into the children the flag is set, so their
			// change events do not reassign SelectedView during that push.
			if (!m_SelectedViewChangedPaused && e.PropertyName == "SelectedExternalView")
			{
				this.SelectedView = (AccountAgingViewType)selectedView;
			}
		}

		public void DetachCollections()
		{
			if (m_AgingMatter != null)
			{
				m_AgingMatter.DetachCollection();
			}
			if (m_AgingClient != null)
			{
				m_AgingClient.DetachCollection();
			}
			if (m_AgingERC != null)
			{
				m_AgingERC.DetachCollection();
			}
			if (m_AgingERD != null)
			{
				m_AgingERD.DetachCollection();
			}
		}

		#endregion

		#region Command

		public ICommand ReportDateCommand
		{
			get
			{
				if (m_ReportDateCommand == null)
				{
					m_ReportDateCommand = new NamedRelayCommand(
						"Historique", ExecuteReportDateCommand, CanExecuteReportDateCommand);
				}

				return m_ReportDateCommand;
			}
		}

		private void ExecuteReportDateCommand(object parameter)
		{
			// Report parameters use 251 when supplier-only and 210 otherwise; the dialog opens
			// pre-filled with the current limit date.
			ReportParamsModel limitModel = new ReportParamsModel(this.Context, Reporting.BusinessTools.BTBuilder.CreateReportParams(this.Context, Core.DocGenerator.BusinessTools.ReportBuilderParams.DateEnd, m_SupplierOnly ? 251 : 210), true);
			limitModel.EndDate = this.LimitDate;
			ReportParamsView paramsView = new ReportParamsView(limitModel, null);

			if (paramsView.ShowDialog())
			{
				// A cancelled dialog or an unchanged date leaves the children alone, because
				// assigning a new LimitDate rebuilds all of them.
				if (this.LimitDate != limitModel.EndDate)
				{
					this.LimitDate = limitModel.EndDate;
				}
			}
		}

		private bool CanExecuteReportDateCommand(object parameter)
		{
			return true;
		}

		#endregion

		#region Fields

		DateTime? m_LimitDate;
		bool m_SupplierOnly;

		AccountAgingReportView m_AgingMatter;
		AccountAgingReportView m_AgingClient;
		AccountAgingReportView m_AgingERC;
		AccountAgingReportView m_AgingERD;
		AccountAgingViewType m_SelectedView;
		bool m_CloseOnSelect;
		bool m_AllowMultipleSelections;
		int[] m_MatterIds;
		AccountAgingViewType[] m_ViewTypes;
		/// <summary>
		/// Set only while SelectedView pushes its value into the children;
		/// SelectedView_PropertyChanged checks it.
		/// </summary>
		bool m_SelectedViewChangedPaused;

		ICommand m_ReportDateCommand;

		#endregion

	}
}
