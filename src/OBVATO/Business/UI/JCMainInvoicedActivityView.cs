/*
 * Hosts up to six invoiced-activity report views, one per InvoicedActivityViewType, inside one
 * JCMultipleViewControl, and shows whichever one SelectedView names. Each child view is built on
 * first access with the current matter ids, date range and options, then starts loading through
 * InitializeAsync. A selection made here is pushed down to every child already built, and a
 * selection made in a child comes back up through its PropertyChanged event. A paused flag keeps
 * these two paths from feeding each other. Changing Range detaches and drops every child so each
 * one is rebuilt for the new period, and ReportDateCommand is the dialog-driven way to pick that
 * period.
 */
using OBVATO.Business;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.WebApi.Client;
using OBVATO.Classes;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    public class JCMainInvoicedActivityView : JCCoreView
    {

        private DateRange m_Range;
        /// <summary>
        /// Range given at construction and never changed afterwards; IsSpecicfiDateRange compares
        /// the current range against it.
        /// </summary>
        private DateRange m_InitialRange;
        /// <summary>
        /// The six child views stay null until their getter first runs, and the Range setter sets
        /// them back to null.
        /// </summary>
        private InvoicedActivityReportView m_VTDetailed;
        private InvoicedActivityReportView m_VTMatter;
        private InvoicedActivityReportView m_VTEmployee;
        private InvoicedActivityReportView m_VTEmployeeMatter;
        private InvoicedActivityReportView m_VTEmployeeCode;
        private InvoicedActivityReportView m_VTCode;
        private InvoicedActivityViewType m_SelectedView;
        private bool m_CloseOnSelect;
        private bool m_AllowMultipleSelections;
        /// <summary>
        /// Stays null when the first constructor is used; it is handed unchanged to every child
        /// view.
        /// </summary>
        private int[] m_MatterIds;
        private bool m_IsInvoicedOnly;
        /// <summary>
        /// Every child view offers this list as its ExternalViews, and element 0 is the initial
        /// selection.
        /// </summary>
        private InvoicedActivityViewType[] m_ViewTypes;
        /// <summary>
        /// True only while the SelectedView setter is pushing its value into the children, so their
        /// SelectedExternalView change events are ignored instead of setting SelectedView again.
        /// </summary>
        private bool m_SelectedViewChangedPaused;
        private ICommand m_ReportDateCommand;

        #region Constructors

        /// <summary>
        /// viewTypes must contain at least one element, because element 0 is read at once; an empty
        /// array throws IndexOutOfRangeException. range may be null, and the range checks below
        /// handle that.
        /// </summary>
        public JCMainInvoicedActivityView(DateRange range, InvoicedActivityViewType[] viewTypes, bool isInvoicedOnly, Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false, bool allowMultipleSelections = true)
           : base(context, containerManager)
        {
            m_ViewTypes = viewTypes;
            m_SelectedView = viewTypes[0];
            m_CloseOnSelect = closeOnSelect;
            m_AllowMultipleSelections = allowMultipleSelections;
            m_Range = range;
            m_InitialRange = range;
            m_IsInvoicedOnly = isInvoicedOnly;
        }

        /// <summary>
        /// Runs the general constructor first, then limits every child view built later to these
        /// matter ids.
        /// </summary>
        public JCMainInvoicedActivityView(int[] matterIds, DateRange range, InvoicedActivityViewType[] viewTypes, bool isInvoicedOnly, Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false, bool allowMultipleSelections = true)
             : this(range, viewTypes, isInvoicedOnly, context, containerManager, closeOnSelect, allowMultipleSelections)
        {
            m_MatterIds = matterIds;
        }

        #endregion Constructors

        #region Public Methods

        public bool ShowDialog()
        {
            var window = new JCEmptyWindow() { JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["TECIcon"] as Style, WindowState = System.Windows.WindowState.Maximized };

            // ShowModal blocks until the maximized window closes, and its result is passed
            // straight back to the caller.
            bool result = ContainerManager.ShowModal(window, GetWindowTitle(), ControlView, this);

            // Runs after the window has closed, so the collections of every child that was opened
            // are released.
            DetachCollections();

            return result;
        }

        #endregion Public Methods

        #region Properties

        /// <summary>
        /// Reading this getter creates and starts loading the selected child if it does not exist
        /// yet, so a child is only built once the user switches to it. Any enum value outside the
        /// six cases returns null.
        /// </summary>
        public FrameworkElement SelectedControlView
        {
            get
            {
                switch (SelectedView)
                {
                    case InvoicedActivityViewType.Detailed:
                        return VTDetailed.ControlView;

                    case InvoicedActivityViewType.Matters:
                        return VTMatter.ControlView;

                    case InvoicedActivityViewType.Employee:
                        return VTEmployee.ControlView;

                    case InvoicedActivityViewType.EmployeeMatter:
                        return VTEmployeeMatter.ControlView;

                    case InvoicedActivityViewType.EmployeeCode:
                        return VTEmployeeCode.ControlView;

                    case InvoicedActivityViewType.Code:
                        return VTCode.ControlView;
                }

                return null;
            }
        }

        /// <summary>
        /// Lazy getter: the first read calls InitInvoicedActivityReportView and caches the result
        /// until Range resets it to null. The five getters below follow the same pattern.
        /// </summary>
        public InvoicedActivityReportView VTDetailed
        {
            get
            {
                if (m_VTDetailed == null)
                {
                    m_VTDetailed = InitInvoicedActivityReportView(InvoicedActivityViewType.Detailed);
                }

                return m_VTDetailed;
            }
        }

        public InvoicedActivityReportView VTMatter
        {
            get
            {
                if (m_VTMatter == null)
                    m_VTMatter = InitInvoicedActivityReportView(InvoicedActivityViewType.Matters);

                return m_VTMatter;
            }
        }

        public InvoicedActivityReportView VTEmployee
        {
            get
            {
                if (m_VTEmployee == null)
                    m_VTEmployee = InitInvoicedActivityReportView(InvoicedActivityViewType.Employee);

                return m_VTEmployee;
            }
        }

        public InvoicedActivityReportView VTEmployeeMatter
        {
            get
            {
                if (m_VTEmployeeMatter == null)
                    m_VTEmployeeMatter = InitInvoicedActivityReportView(InvoicedActivityViewType.EmployeeMatter);

                return m_VTEmployeeMatter;
            }
        }

        public InvoicedActivityReportView VTEmployeeCode
        {
            get
            {
                if (m_VTEmployeeCode == null)
                    m_VTEmployeeCode = InitInvoicedActivityReportView(InvoicedActivityViewType.EmployeeCode);

                return m_VTEmployeeCode;
            }
        }

        public InvoicedActivityReportView VTCode
        {
            get
            {
                if (m_VTCode == null)
                    m_VTCode = InitInvoicedActivityReportView(InvoicedActivityViewType.Code);

                return m_VTCode;
            }
        }

        public InvoicedActivityViewType SelectedView
        {
            get { return m_SelectedView; }
            set
            {
                // This equality guard also stops the cycle: when a child echoes back the value
                // just assigned, nothing happens.
                if (m_SelectedView != value)
                {
                    m_SelectedView = value;

                    //On empèche l'update de la propriété pour le moment
                    m_SelectedViewChangedPaused = true;

                    //Ces update peuvent provoquer une boucle ( quand on rentre ici après avoir cliqué sur parent view )
                    if (m_VTDetailed != null)
                        m_VTDetailed.SelectedExternalView = m_SelectedView;

                    // Only children already built are updated; a child built later picks up
                    // SelectedView in InitInvoicedActivityReportView.
                    if (m_VTMatter != null)
                        m_VTMatter.SelectedExternalView = m_SelectedView;

                    if (m_VTEmployee != null)
                        m_VTEmployee.SelectedExternalView = m_SelectedView;

                    if (m_VTEmployeeMatter != null)
                        m_VTEmployeeMatter.SelectedExternalView = m_SelectedView;

                    if (m_VTEmployeeCode != null)
                        m_VTEmployeeCode.SelectedExternalView = m_SelectedView;

                    if (m_VTCode != null)
                        m_VTCode.SelectedExternalView = m_SelectedView;

                    m_SelectedViewChangedPaused = false;

                    // Raising SelectedControlView makes the bound control read the getter again,
                    // which may create the newly selected child.
                    NotifyPropertyChanged("SelectedView");
                    NotifyPropertyChanged("SelectedControlView");
                }
            }
        }

        public DateRange Range
        {
            get
            {
                return m_Range;
            }
            set
            {
                if (m_Range != value)
                {
                    m_Range = value;

                    // Collections are detached before the references are dropped, so the old
                    // children release them before they are replaced.
                    DetachCollections();

                    // Nulling the fields makes each getter rebuild its child with the new m_Range
                    // and a freshly computed IsSpecicfiDateRange.
                    m_VTDetailed = null;
                    m_VTMatter = null;
                    m_VTEmployee = null;
                    m_VTEmployeeMatter = null;
                    m_VTEmployeeCode = null;
                    m_VTCode = null;

                    NotifyPropertyChanged("Range");
                    // Title is raised as well because its text includes the range.
                    NotifyPropertyChanged("SelectedControlView");
                    NotifyPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// True when exactly one of the current and initial ranges is null, or when both exist and
        /// either Start or End differs; false when both are null or both bounds match. For example,
        /// an initial range A..B and a current range A..C differ in End, so the result is true.
        /// </summary>
        public bool IsSpecicfiDateRange
        {
            get 
            {
                if (m_Range != null || m_InitialRange != null)
                {
					if (m_Range == null || m_InitialRange == null)
					{
						return true;
					}
					if (m_Range.Start.Equals(m_InitialRange.Start) == false || m_Range.End.Equals(m_InitialRange.End) == false)
					{
						return true;
					}
				}

                return false;
            }
        }

        /// <summary>
        /// Hides the base Title so the displayed text becomes the base title followed by the range,
        /// wrapped in " (" and ")". The setter writes only the base part.
        /// </summary>
        public new string Title
        {
            get
            {
                return base.Title + OBVATO.Reporting.BusinessTools.BTRpData.GetDateRangeString(this.Range, " (", ")");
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

        #endregion Properties

        #region Private & Protected Methods

        /// <summary>
        /// All settings, including the shared ReportDateCommand, are applied before InitializeAsync
        /// is called.
        /// </summary>
        protected InvoicedActivityReportView InitInvoicedActivityReportView(InvoicedActivityViewType viewType)
        {
            var view = new InvoicedActivityReportView(m_IsInvoicedOnly, m_MatterIds, m_Range, viewType, Context, ContainerManager, m_CloseOnSelect);

            view.SpecificDateRange = IsSpecicfiDateRange;

            view.AllowSelectionMultiple = m_AllowMultipleSelections;
            view.ExternalViews.AddRange(m_ViewTypes.Cast<Enum>());
            view.SelectedExternalView = SelectedView;
            view.ReportDateCommand = this.ReportDateCommand;
            // The handler reads view.SelectedExternalView when the event fires and forwards it
            // together with the event args, so SelectedView_PropertyChanged can filter on the
            // property name.
            view.PropertyChanged += (x, y) => SelectedView_PropertyChanged(view.SelectedExternalView, y);
            view.InitializeAsync();

            return view;
        }
        protected override FrameworkElement GetDefaultControl()
        {
            return new JCMultipleViewControl() { DataContext = this };
        }

        private string GetWindowTitle()
        {
            return BUIStrings.TECTitle;
        }

        /// <summary>
        /// Only SelectedExternalView changes that arrive while no push-down is in progress become
        /// the new SelectedView; every other property change is ignored.
        /// </summary>
        private void SelectedView_PropertyChanged(Enum selectedView, PropertyChangedEventArgs e)
        {
            if (m_SelectedViewChangedPaused == false && e.PropertyName == "SelectedExternalView")
            {
                this.SelectedView = (InvoicedActivityViewType)selectedView;
            }
        }

        /// <summary>
        /// Public so that callers can release the children's collections; children that were never
        /// built are skipped.
        /// </summary>
        public void DetachCollections()
        {
            if (m_VTDetailed != null)
                m_VTDetailed.DetachCollection();

            if (m_VTMatter != null)
                m_VTMatter.DetachCollection();

            if (m_VTEmployee != null)
                m_VTEmployee.DetachCollection();

            if (m_VTEmployeeMatter != null)
                m_VTEmployeeMatter.DetachCollection();

            if (m_VTEmployeeCode != null)
                m_VTEmployeeCode.DetachCollection();

            if (m_VTCode != null)
                m_VTCode.DetachCollection();
        }
        /// <summary>
        /// Created once and passed to every child, so running it from any child changes this
        /// object's Range.
        /// </summary>
        public ICommand ReportDateCommand { get
            {
                if (m_ReportDateCommand == null)
                    m_ReportDateCommand = new NamedRelayCommand("Historique", ExecuteReportDateCommand, CanExecuteReportDateCommand);
                return m_ReportDateCommand;
            }
        }

        private void ExecuteReportDateCommand(object parameter)
        {
			// The report id depends only on m_IsInvoicedOnly.
			int reportId = m_IsInvoicedOnly ? 237 : 239;

			var model = new ReportParamsModel(Context, OBVATO.Reporting.BusinessTools.BTBuilder.CreateReportParams(Context, OBVATO.Core.DocGenerator.BusinessTools.ReportBuilderParams.DateRange, reportId));
            // The dialog starts from the current range when there is one; otherwise the model
            // keeps its own dates.
            if (this.Range != null)
            {
                model.StartDate = this.Range.Start;
                model.EndDate = this.Range.End;
            }
            var reportParamsView = new ReportParamsView(model);
            // ShowDialog returns bool?, so cancelling or closing (false or null) leaves the range
            // unchanged.
            if (reportParamsView.ShowDialog() == true)
            {
                // Range is replaced only when the dates actually differ, because every replacement
                // discards and rebuilds all the children.
                if (this.Range == null || this.Range.Start != model.StartDate || this.Range.End != model.EndDate)
                    this.Range = new DateRange(model.StartDate, model.EndDate);
            }
        }
        private bool CanExecuteReportDateCommand(object parameter)
        {
            return true;
        }
        #endregion Private & Protected Methods



    }
}
