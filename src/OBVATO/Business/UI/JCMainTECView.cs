/*
 * Hosts one TEC list view and seven TEC aging views inside a multiple-view control, and lets the
 * user switch between them. Each child view is created lazily on first access and shares the
 * matter ids, selection options, offered view types, maximum date and report-date command.
 * SelectedView is pushed into every created child, and a child's own SelectedExternalView change
 * flows back through SelectedView_PropertyChanged, with a pause flag stopping the echo. Changing
 * MaxTECDate discards all children so they are rebuilt with the new date, and ShowDialog detaches
 * their collections once the modal window closes.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using OBVATO.Utilities;
using OBVATO.Utilities.Helpers;
using OBVATO.Business.Model;
using OBVATO.Core.DataObjects;
using OBVATO.Core.DocGenerator.BusinessTools;
using OBVATO.Core.UI;
using OBVATO.Reporting.BusinessTools;

namespace OBVATO.Business.UI
{
public class JCMainTECView : JCCoreView
{
    #region fields
    /// <summary>
    /// Upper bound of the reported date range, starting at today; when it is null, Title also falls
    /// back to today.
    /// </summary>
    private DateTime? m_MaxTECDate = DateTime.Today;
    private TECReportView m_TECs;
    private TECAgingReportView m_AgingMatter;
    private TECAgingReportView m_AgingClient;
    private TECAgingReportView m_AgingERC;
    private TECAgingReportView m_AgingERD;
    private TECAgingReportView m_AgingEmployee;
    private TECAgingReportView m_AgingEmployeeCode;
    private TECAgingReportView m_AgingEmployeeMatter;
    /// <summary>
    /// Starts as the first entry of the view types passed to the constructor.
    /// </summary>
    private TECViewType m_SelectedView;
    private bool m_CloseOnSelect;
    private bool m_AllowMultipleSelections;
    /// <summary>
    /// Stays null when the constructor without matter ids is used, and is handed unchanged to every
    /// child view.
    /// </summary>
    private int[] m_MatterIds;
    /// <summary>
    /// Offered to each child as its list of external views; an empty array makes the constructor
    /// throw when it reads element 0.
    /// </summary>
    private TECViewType[] m_ViewTypes;
    /// <summary>
    /// Set while SelectedView pushes its value into the children, so the change notifications they
    /// raise are ignored instead of re-entering the setter.
    /// </summary>
    private bool m_SelectedViewChangedPaused;
    #endregion

    #region constructors
    /// <summary>
    /// No child view is built here; each is created by its property getter when first read.
    /// </summary>
    public JCMainTECView(TECViewType[] viewTypes, Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false, bool allowMultipleSelections = false)
    : base(context, containerManager)
    {
        m_ViewTypes = viewTypes;
        m_SelectedView = viewTypes[0];
        m_CloseOnSelect = closeOnSelect;
        m_AllowMultipleSelections = allowMultipleSelections;
    }

    /// <summary>
    /// Chains to the other constructor, then keeps the matter ids that every lazily created child
    /// will receive.
    /// </summary>
    public JCMainTECView(int[] matterIds, TECViewType[] viewTypes, Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false, bool allowMultipleSelections = false)
    : this(viewTypes, context, containerManager, closeOnSelect, allowMultipleSelections)
    {
        m_MatterIds = matterIds;
    }
    #endregion

    #region methods
    /// <summary>
    /// Shows the control maximized and modally through the container manager, then returns whatever
    /// ShowModal returned.
    /// </summary>
    public bool ShowDialog()
    {
        JCEmptyWindow wnd = new JCEmptyWindow();
        // The resource is read with 'as', so the icon is null if the dictionary entry is not a
        // Style.
        wnd.JCIconPath = Singleton<JCCoreResource>.Instance.Dictionary["TECIcon"] as Style;
        wnd.WindowState = WindowState.Maximized;

        bool result = ContainerManager.ShowModal(wnd, GetWindowTitle(), ControlView, this);
        // Detaches without setNull, so the child instances and their event handlers remain in
        // place.
        DetachCollections();
        return result;
    }
    #endregion

    #region properties
    /// <summary>
    /// Reading this creates the matching child if it does not exist yet, so it is what builds a
    /// view on first display; an enum value outside the listed cases yields null.
    /// </summary>
    public FrameworkElement SelectedControlView
    {
        get
        {
            switch (SelectedView)
            {
                case TECViewType.All:
                {
                    return TECs.ControlView;
                }

                case TECViewType.Matters:
                {
                    return AgingMatter.ControlView;
                }

                case TECViewType.Clients:
                {
                    return AgingClient.ControlView;
                }

                case TECViewType.ERC:
                {
                    return AgingERC.ControlView;
                }

                case TECViewType.ERD:
                {
                    return AgingERD.ControlView;
                }
                case TECViewType.Employee:
                {
                    return AgingEmployee.ControlView;
                }
                case TECViewType.EmployeeCode:
                {
                    return AgingEmployeeCode.ControlView;
                }
                case TECViewType.EmployeeMatter:
                {
                    return AgingEmployeeMatter.ControlView;
                }
                default:
                {
                    return null;
                }
            }
        }
    }

    /// <summary>
    /// Unlike the aging views, this view receives the maximum date through its constructor rather
    /// than a property.
    /// </summary>
    public TECReportView TECs
    {
        get
        {
            if (m_TECs == null)
            {
                m_TECs = new TECReportView(m_MatterIds, Context, ContainerManager, m_CloseOnSelect, MaxTECDate);
                m_TECs.AllowSelectionMultiple = m_AllowMultipleSelections;
                m_TECs.ExternalViews.AddRange(m_ViewTypes.Cast<Enum>());
                m_TECs.SelectedExternalView = SelectedView;
                m_TECs.ReportDateCommand = ReportDateCommand;
                m_TECs.PropertyChanged += SelectedView_PropertyChanged;
                // The getter returns right after this call without waiting for loading to finish.
                m_TECs.InitializeAsync();
            }
            return m_TECs;
        }
    }

    /// <summary>
    /// Each aging property follows the same pattern: build once through InitTECAgingReportView,
    /// then keep returning the cached instance until DetachCollections(true) clears it.
    /// </summary>
    public TECAgingReportView AgingMatter
    {
        get
        {
            if (m_AgingMatter == null)
            {
                m_AgingMatter = InitTECAgingReportView(TECAgingReportType.Matter);
            }
            return m_AgingMatter;
        }
    }

    public TECAgingReportView AgingClient
    {
        get
        {
            if (m_AgingClient == null)
            {
                m_AgingClient = InitTECAgingReportView(TECAgingReportType.Client);
            }
            return m_AgingClient;
        }
    }

    public TECAgingReportView AgingERC
    {
        get
        {
            if (m_AgingERC == null)
            {
                m_AgingERC = InitTECAgingReportView(TECAgingReportType.ERC);
            }
            return m_AgingERC;
        }
    }

    public TECAgingReportView AgingERD
    {
        get
        {
            if (m_AgingERD == null)
            {
                m_AgingERD = InitTECAgingReportView(TECAgingReportType.ERD);
            }
            return m_AgingERD;
        }
    }

    public TECAgingReportView AgingEmployee
    {
        get
        {
            if (m_AgingEmployee == null)
            {
                m_AgingEmployee = InitTECAgingReportView(TECAgingReportType.Employee);
            }
            return m_AgingEmployee;
        }
    }

    public TECAgingReportView AgingEmployeeCode
    {
        get
        {
            if (m_AgingEmployeeCode == null)
            {
                m_AgingEmployeeCode = InitTECAgingReportView(TECAgingReportType.EmployeeCode);
            }
            return m_AgingEmployeeCode;
        }
    }

    public TECAgingReportView AgingEmployeeMatter
    {
        get
        {
            if (m_AgingEmployeeMatter == null)
            {
                m_AgingEmployeeMatter = InitTECAgingReportView(TECAgingReportType.EmployeeMatter);
            }
            return m_AgingEmployeeMatter;
        }
    }

    /// <summary>
    /// Example: while the Matters view shows, the user picks Clients there; the handler sets this
    /// to Clients, every created child is told Clients with the pause on, and the
    /// SelectedControlView notification makes the host read AgingClient, creating it if needed.
    /// </summary>
    public TECViewType SelectedView
    {
        get
        {
            return m_SelectedView;
        }
        set
        {
            // Assigning the current value does nothing, which also stops a handler call from
            // starting a loop.
            if (m_SelectedView != value)
            {
                m_SelectedView = value;
                m_SelectedViewChangedPaused = true;
                if (m_TECs != null)
                {
                    m_TECs.SelectedExternalView = m_SelectedView;
                }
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
                if (m_AgingEmployee != null)
                {
                    m_AgingEmployee.SelectedExternalView = m_SelectedView;
                }
                if (m_AgingEmployeeCode != null)
                {
                    m_AgingEmployeeCode.SelectedExternalView = m_SelectedView;
                }
                if (m_AgingEmployeeMatter != null)
                {
                    m_AgingEmployeeMatter.SelectedExternalView = m_SelectedView;
                }
                // Cleared before notifying, so later user changes in a child are handled again.
                m_SelectedViewChangedPaused = false;
                NotifyPropertyChanged("SelectedView");
                NotifyPropertyChanged("SelectedControlView");
            }
        }
    }

    /// <summary>
    /// Children keep the date they were created with, so a new date means discarding them rather
    /// than updating them.
    /// </summary>
    public DateTime? MaxTECDate
    {
        get
        {
            return m_MaxTECDate;
        }
        set
        {
            if (m_MaxTECDate != value)
            {
                m_MaxTECDate = value;
                // After the children are dropped, the SelectedControlView notification makes the
                // host read the property, which rebuilds only the visible view with the new date.
                DetachCollections(true);
                NotifyPropertyChanged("MaxTECDate");
                NotifyPropertyChanged("SelectedControlView");
                NotifyPropertyChanged("Title");
            }
        }
    }

    /// <summary>
    /// Hides the base Title to append the date range; with MaxTECDate null the range ends at today.
    /// </summary>
    public new string Title
    {
        get
        {
            DateTime? maxDate = null;
            maxDate = MaxTECDate;

            return base.Title + BTRpData.GetDateRangeString(new DateRange(null, maxDate ?? DateTime.Today), " (", ")");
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

    #region methods
    /// <summary>
    /// Builds one aging view of the given type with the shared settings and the current selection
    /// and date, subscribes to its changes, and starts its loading.
    /// </summary>
    protected TECAgingReportView InitTECAgingReportView(TECAgingReportType viewType)
    {
        TECAgingReportView view = new TECAgingReportView(m_MatterIds, viewType, Context, ContainerManager, m_CloseOnSelect);
        view.AllowSelectionMultiple = m_AllowMultipleSelections;
        view.ExternalViews.AddRange(m_ViewTypes.Cast<Enum>());
        view.SelectedExternalView = SelectedView;
        view.MaxTECDate = MaxTECDate;
        view.ReportDateCommand = ReportDateCommand;
        // Paired with the unsubscription in DetachCollections(true); without it the discarded view
        // would keep updating SelectedView.
        view.PropertyChanged += SelectedView_PropertyChanged;
        view.InitializeAsync();
        return view;
    }

    /// <summary>
    /// Binding the control to this view lets it reach SelectedControlView and the other properties.
    /// </summary>
    protected override FrameworkElement GetDefaultControl()
    {
        return new JCMultipleViewControl { DataContext = this };
    }

    private string GetWindowTitle()
    {
        return BUIStrings.TECTitle;
    }

    /// <summary>
    /// Only SelectedExternalView changes are mirrored; the value is cast from the child's enum to
    /// TECViewType before being assigned.
    /// </summary>
    private void SelectedView_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        if (!m_SelectedViewChangedPaused && e.PropertyName == "SelectedExternalView")
        {
            if (sender is TECReportView)
            {
                SelectedView = (TECViewType)((TECReportView)sender).SelectedExternalView;
            }

            if (sender is TECAgingReportView)
            {
                SelectedView = (TECViewType)((TECAgingReportView)sender).SelectedExternalView;
            }
        }
    }

    /// <summary>
    /// Always detaches the collections of the created children; with setNull it also unsubscribes
    /// them and clears the fields so the next getter builds new instances.
    /// </summary>
    public void DetachCollections(bool setNull = false)
    {
        if (m_TECs != null)
        {
            m_TECs.DetachCollection();
            if (setNull)
            {
                m_TECs.PropertyChanged -= SelectedView_PropertyChanged;
                m_TECs = null;
            }
        }
        if (m_AgingMatter != null)
        {
            m_AgingMatter.DetachCollection();
            if (setNull)
            {
                m_AgingMatter.PropertyChanged -= SelectedView_PropertyChanged;
                m_AgingMatter = null;
            }
        }
        if (m_AgingClient != null)
        {
            m_AgingClient.DetachCollection();
            if (setNull)
            {
                m_AgingClient.PropertyChanged -= SelectedView_PropertyChanged;
                m_AgingClient = null;
            }
        }
        if (m_AgingERC != null)
        {
            m_AgingERC.DetachCollection();
            if (setNull)
            {
                m_AgingERC.PropertyChanged -= SelectedView_PropertyChanged;
                m_AgingERC = null;
            }
        }
        if (m_AgingERD != null)
        {
            m_AgingERD.DetachCollection();
            if (setNull)
            {
                m_AgingERD.PropertyChanged -= SelectedView_PropertyChanged;
                m_AgingERD = null;
            }
        }
        if (m_AgingEmployee != null)
        {
            m_AgingEmployee.DetachCollection();
            if (setNull)
            {
                m_AgingEmployee.PropertyChanged -= SelectedView_PropertyChanged;
                m_AgingEmployee = null;
            }
        }
        if (m_AgingEmployeeCode != null)
        {
            m_AgingEmployeeCode.DetachCollection();
            if (setNull)
            {
                m_AgingEmployeeCode.PropertyChanged -= SelectedView_PropertyChanged;
                m_AgingEmployeeCode = null;
            }
        }
        if (m_AgingEmployeeMatter != null)
        {
            m_AgingEmployeeMatter.DetachCollection();
            if (setNull)
            {
                m_AgingEmployeeMatter.PropertyChanged -= SelectedView_PropertyChanged;
                m_AgingEmployeeMatter = null;
            }
        }
    }
    #endregion

    #region Report Date Command
    /// <summary>
    /// Created once and handed to every child, so each view's date action opens the same dialog and
    /// changes the shared date.
    /// </summary>
    private System.Windows.Input.ICommand m_ReportDateCommand;
    public System.Windows.Input.ICommand ReportDateCommand
    {
        get
        {
            if (m_ReportDateCommand == null)
            {
                m_ReportDateCommand = new NamedRelayCommand("Historique", ExecuteReportDateCommand, CanExecuteReportDateCommand);
            }
            return m_ReportDateCommand;
        }
    }

    /// <summary>
    /// Opens a report-parameter dialog prefilled with the current maximum date; on confirmation a
    /// changed end date is assigned to MaxTECDate, which discards and rebuilds the child views.
    /// </summary>
    private void ExecuteReportDateCommand(object parameter)
    {
        ReportParamsModel reportParams = new ReportParamsModel(Context, BTBuilder.CreateReportParams(Context, ReportBuilderParams.DateEnd, 256, null), true);
        reportParams.EndDate = MaxTECDate;
        ReportParamsView view = new ReportParamsView(reportParams);
        if (view.ShowDialog())
        {
            // Assigning an unchanged date would be ignored by the setter anyway, so the children
            // are rebuilt only when the date actually differs.
            if (MaxTECDate != reportParams.EndDate)
            {
                MaxTECDate = reportParams.EndDate;
            }
        }
    }

    /// <summary>
    /// The command is always enabled.
    /// </summary>
    private bool CanExecuteReportDateCommand(object parameter)
    {
        return true;
    }
    #endregion
}
}
