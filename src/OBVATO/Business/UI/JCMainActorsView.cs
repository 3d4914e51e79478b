/*
 * Actor picker and browser that hosts up to six lazily built collection views: actors, corporation
 * infos, employees, matter actors, clients and suppliers. SelectedView chooses which of them is
 * shown. Each view is created on first access to its property and gets the list of switchable view
 * types and the current selection. When the user changes a view's SelectedExternalView, the view
 * reports back and SelectedView is updated; the SelectedView setter in turn pushes the new value
 * into every view already built. ShowDialog opens the control in a maximized modal window, after
 * which callers read the choice through GetSelectedActor or GetSelectedActors, both of which use
 * the currently selected view.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.Database;
using OBVATO.Core.Filter;
using OBVATO.Core.UI;
using OBVATO.Core.UI.View.Query;
using OBVATO.Utilities;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class JCMainActorsView : JCCoreView
    {
        #region private variables

        /// <summary>
        /// Each of these six view fields stays null until its property getter first runs; code that
        /// must not create a view checks the field instead of the property.
        /// </summary>
        private JCIndexedActorCollectionView m_Actors;
        private JCIndexedCorporationInfoCollectionView m_CorporationInfos;
        private EmployeeReportView m_Employees;
        private JCMatterActorCollectionModel m_MatterActors;
        private JCIndexedClientCollectionView m_Clients;
        private JCIndexedSupplierCollectionView m_Suppliers;


        private AllowedActorTypes m_AllowedActorTypes;
        private ActorViewType m_SelectedView;
        /// <summary>
        /// Passed to every view constructor; it also picks the window title and, for employees,
        /// chooses InitializeFind over InitializeAsync.
        /// </summary>
        private bool m_CloseOnSelect;
        private bool m_AllowMultipleSelections;
        /// <summary>
        /// Set only by the matter constructor; it stays null otherwise and is handed as-is to the
        /// matter actor view.
        /// </summary>
        private int[] m_MatterIds;
        /// <summary>
        /// Handed to every view as its list of switchable views; the first entry becomes the
        /// starting SelectedView.
        /// </summary>
        private ActorViewType[] m_ActorViewTypes;


        #endregion

        /// <summary>
        /// Throws if actorViewTypes is null or empty, since its first entry is read as the starting
        /// view. This overload leaves m_MatterIds null.
        /// </summary>
        public JCMainActorsView(AllowedActorTypes allowedActorTypes, ActorViewType[] actorViewTypes, 
            Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false, bool allowMultipleSelections = false)
            : base(context, containerManager)
        {
            m_AllowedActorTypes = allowedActorTypes;
            m_ActorViewTypes = actorViewTypes;
            m_SelectedView = actorViewTypes[0];
            m_CloseOnSelect = closeOnSelect;
            m_AllowMultipleSelections = allowMultipleSelections;
        }

        /// <summary>
        /// The same as the other constructor, plus the matter ids that only MatterActors uses.
        /// </summary>
        public JCMainActorsView(int[] matterIds, AllowedActorTypes allowedActorTypes, ActorViewType[] actorViewTypes, 
            Context context = null, JCContainerManager containerManager = null, bool closeOnSelect = false, bool allowMultipleSelections = false)
            : base(context, containerManager)
        {
            m_AllowedActorTypes = allowedActorTypes;
            m_ActorViewTypes = actorViewTypes;
            m_SelectedView = actorViewTypes[0];
            m_CloseOnSelect = closeOnSelect;
            m_MatterIds = matterIds;
            m_AllowMultipleSelections = allowMultipleSelections;
        }

        /// <summary>
        /// Read once, when Actors is first built; setting it afterwards has no effect on that view.
        /// </summary>
        public string SelectedFilters { get; set; }
        /// <summary>
        /// Also read only when Actors is first built, and added after the actor-type criterion if
        /// there is one.
        /// </summary>
        public ICriteria ActorAdditionalCriteria { get; set; }

        public bool ShowDialog()
        {
            // The window icon comes from the PersonsIcon style in the shared resources, and the
            // window opens maximized.
            JCEmptyWindow window = new JCEmptyWindow() { JCIconPath = OBVATO.Utilities.Singleton<JCCoreResource>.Instance.Dictionary["PersonsIcon"] as Style, WindowState = WindowState.Maximized };

            // The result is kept so that the detach steps below can run before it is returned.
            bool testIt = ContainerManager.ShowModal(window, GetWindowTitle(), ControlView, this);
            //Detach the collection to avoid memory leak.
            if (m_Actors != null)
            {
                m_Actors.DetachCollection();
            }
            if (m_CorporationInfos != null)
            {
                m_CorporationInfos.DetachCollection();
            }
            if (m_Clients != null)
            {
                m_Clients.DetachCollection();
            }
            if (m_Suppliers != null)
            {
                m_Suppliers.DetachCollection();
            }
            return testIt;
        }



        /// <summary>
        /// Reading the property for the selected view builds that view if it does not exist yet; an
        /// unknown view type returns null.
        /// </summary>
        public Actor GetSelectedActor()
        {
            switch (SelectedView)
            {
                case ActorViewType.Actors:
                    return Actors.GetSelectedActor();
                case ActorViewType.CorporationInfos:
                    return CorporationInfos.GetSelectedActor();
                case ActorViewType.Employees:
                    return Employees.GetSelectedEmployeeActor();
                case ActorViewType.MatterActors:
                    return MatterActors.GetSelectedActor();
                case ActorViewType.Clients:
                    return Clients.GetSelectedActor();
                case ActorViewType.Suppliers:
                    return Suppliers.GetSelectedActor();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The same dispatch as GetSelectedActor, returning a collection; employees go through
        /// GetSelectedEmployeesActors.
        /// </summary>
        public ActorCollection GetSelectedActors()
        {
            switch (SelectedView)
            {
                case ActorViewType.Actors:
                    return Actors.GetSelectedActors();
                case ActorViewType.CorporationInfos:
                    return CorporationInfos.GetSelectedActors();
                case ActorViewType.Employees:

                    return Employees.GetSelectedEmployeesActors();
                case ActorViewType.MatterActors:

                    return MatterActors.GetSelectedActors();
                case ActorViewType.Clients:

                    return Clients.GetSelectedActors();
                case ActorViewType.Suppliers:

                    return Suppliers.GetSelectedActors();
                default:
                    return null;
            }
        }

        /// <summary>
        /// The SelectedView setter raises this property again so that bindings pick up the new
        /// control; reading it builds that view on demand.
        /// </summary>
        public FrameworkElement SelectedControlView
        {
            get
            {
                switch (SelectedView)
                {
                    case ActorViewType.Actors:
                        return Actors.ControlView;
                    case ActorViewType.CorporationInfos:
                        return CorporationInfos.ControlView;
                    case ActorViewType.Employees:
                        return Employees.ControlView;
                    case ActorViewType.MatterActors:
                        return MatterActors.ControlView;
                    case ActorViewType.Clients:
                        return Clients.ControlView;
                    case ActorViewType.Suppliers:
                        return Suppliers.ControlView;
                    default:
                        return null;
                }
            }
        }

        public JCIndexedActorCollectionView Actors
        {
            get
            {
                if (m_Actors == null)
                {
                    Criteria crit = null;
                    ActorMenuType actorMenyType = ActorMenuType.All;
                    // The allowed actor type narrows the query: moral or physical actors get a
                    // type criterion and a matching menu type, and any other value leaves crit
                    // null and the menu type All.
                    if (m_AllowedActorTypes == AllowedActorTypes.MoralActors)
                    {
                        crit = new Criteria();
                        crit.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Type, ActorType.Moral));
                        actorMenyType = ActorMenuType.MoralActor;

                    }
                    else if(m_AllowedActorTypes == AllowedActorTypes.PhysicalActors)
                    {
                        crit = new Criteria();
                        crit.Add(new Criterion(IndexedDataEntity.Actor, IndexedActorAttributes.Type, ActorType.Physical));
                        actorMenyType = ActorMenuType.PhysicalActor;
                    }

                    // Extra criteria are added after the type criterion, so a moral-only picker
                    // with extra criteria holds both in one Criteria.
                    if(ActorAdditionalCriteria != null)
                    {
                        if(crit == null)
                        {
                            crit = new Criteria();
                        }
                        crit.Add(ActorAdditionalCriteria);
                    }

                    m_Actors = new JCIndexedActorCollectionView(crit, Context, ContainerManager, m_CloseOnSelect, actorMenyType);
                    // Multiple selection is set per view; each getter copies
                    // m_AllowMultipleSelections into its own view.
                    m_Actors.AllowSelectionMultiple = m_AllowMultipleSelections;
                    ((JCVirtualCollectionView)m_Actors).ExternalViews.AddRange(m_ActorViewTypes.Cast<Enum>());
                    ((JCVirtualCollectionView)m_Actors).SelectedExternalView = SelectedView;
                    m_Actors.SelectedFilters = SelectedFilters;

                    // Hooked after SelectedExternalView is set above, so that initial set is not
                    // reported back. The lambda passes the view's SelectedExternalView as it is
                    // when the event fires.
                    m_Actors.PropertyChanged += (x, y) => { SelectedView_PropertyChanged(((JCVirtualCollectionView)m_Actors).SelectedExternalView, y); };
                    ((JCVirtualCollectionView)m_Actors).CanEditPivotColumn = true;
                    // Loading starts only after the filters, the selection mode and the external
                    // views are in place.
                    m_Actors.InitializeAsync();
                }
                return m_Actors;
            }
        }

        public JCIndexedCorporationInfoCollectionView CorporationInfos
        {
            get
            {
                if (m_CorporationInfos == null)
                {
                    // Corporation infos, clients and suppliers are built with no criteria, so they
                    // ignore the allowed actor types and ActorAdditionalCriteria.
                    Criteria crit = null;
                    m_CorporationInfos = new JCIndexedCorporationInfoCollectionView(crit, Context, ContainerManager, m_CloseOnSelect);
                    m_CorporationInfos.AllowSelectionMultiple = m_AllowMultipleSelections;

                    ((JCVirtualCollectionView)m_CorporationInfos).ExternalViews.AddRange(m_ActorViewTypes.Cast<Enum>());
                    ((JCVirtualCollectionView)m_CorporationInfos).SelectedExternalView = SelectedView;

                    m_CorporationInfos.PropertyChanged += (x, y) => { SelectedView_PropertyChanged(((JCVirtualCollectionView)m_CorporationInfos).SelectedExternalView, y); };
                    m_CorporationInfos.InitializeAsync();
                }
                return m_CorporationInfos;
            }
        }

        public EmployeeReportView Employees
        {
            get
            {
                if (m_Employees == null)
                {
                    m_Employees = new EmployeeReportView(null, Context, ContainerManager, m_CloseOnSelect);
                    // Unlike the other views, employees are initialized before the external views
                    // and the selection setting are applied. A picker uses InitializeFind instead
                    // of InitializeAsync.
                    if(m_CloseOnSelect)
                    {
                        m_Employees.InitializeFind();
                    }
                    else
                    {
                        m_Employees.InitializeAsync();
                    }
                    m_Employees.ExecuteToggleFilterActiveCommand(true);
                    ((JCVirtualCollectionView)m_Employees).ExternalViews.AddRange(m_ActorViewTypes.Cast<Enum>());
                    ((JCVirtualCollectionView)m_Employees).SelectedExternalView = SelectedView;
                    ((JCVirtualCollectionView)m_Employees).AllowSelectionMultiple = m_AllowMultipleSelections;
                    // Hooked last, so the external-view setup above is not reported back to
                    // SelectedView.
                    m_Employees.PropertyChanged += (x, y) => { SelectedView_PropertyChanged(((JCVirtualCollectionView)m_Employees).SelectedExternalView, y); };
                }
                return m_Employees;
            }
        }

        public JCMatterActorCollectionModel MatterActors
        {
            get
            {
                if (m_MatterActors == null)
                {
                    // The only view that gets the matter ids. It is typed directly rather than
                    // cast, and it is loaded with the synchronous Initialize.
                    m_MatterActors = new JCMatterActorCollectionModel(m_MatterIds, Context, ContainerManager, m_CloseOnSelect);
                    m_MatterActors.AllowSelectionMultiple = m_AllowMultipleSelections;
                    //filter to monstly client, tiers and colleagues
                    m_MatterActors.SelectedFilters = "relationtypes:" + ClassIds.Get(typeof(Intervenor)) + "," + ClassIds.Get(typeof(Colleague));
                    // SelectedFilters of this class is not used here; the fixed relation-type
                    // filter above takes its place.
                    m_MatterActors.ExternalViews.AddRange(m_ActorViewTypes.Cast<Enum>());
                    m_MatterActors.SelectedExternalView = SelectedView;
                    // As with the other views, switching views inside the matter actor view feeds
                    // back into SelectedView.
                    m_MatterActors.PropertyChanged += (x, y) => { SelectedView_PropertyChanged(m_MatterActors.SelectedExternalView, y); };
                    m_MatterActors.Initialize();
                }
                return m_MatterActors;
            }
        }

        public JCIndexedClientCollectionView Clients
        {
            get
            {
                if (m_Clients == null)
                {
                    Criteria crit = null;

                    m_Clients = new JCIndexedClientCollectionView(crit, Context, ContainerManager, m_CloseOnSelect);
                    m_Clients.AllowSelectionMultiple = m_AllowMultipleSelections;
                    
                    ((JCVirtualCollectionView)m_Clients).ExternalViews.AddRange(m_ActorViewTypes.Cast<Enum>());
                    ((JCVirtualCollectionView)m_Clients).SelectedExternalView = SelectedView;
                    m_Clients.PropertyChanged += (x, y) => { SelectedView_PropertyChanged(((JCVirtualCollectionView)m_Clients).SelectedExternalView, y); };

                    m_Clients.InitializeAsync();
                }
                return m_Clients;
            }
        }

        public JCIndexedSupplierCollectionView Suppliers
        {
            get
            {
                if (m_Suppliers == null)
                {
                    Criteria crit = null;
                    m_Suppliers = new JCIndexedSupplierCollectionView(crit, Context, ContainerManager, m_CloseOnSelect);
                    m_Suppliers.AllowSelectionMultiple = m_AllowMultipleSelections;
                    ((JCVirtualCollectionView)m_Suppliers).ExternalViews.AddRange(m_ActorViewTypes.Cast<Enum>());
                    ((JCVirtualCollectionView)m_Suppliers).SelectedExternalView = SelectedView;
                    m_Suppliers.PropertyChanged += (x, y) => { SelectedView_PropertyChanged(((JCVirtualCollectionView)m_Suppliers).SelectedExternalView, y); };

                    m_Suppliers.InitializeAsync();
                }
                return m_Suppliers;
            }
        }

        public ActorViewType SelectedView
        {
            get { return m_SelectedView; }
            set
            {
                // Equal values return early, which also ends any echo from a view that reports the
                // value it was just given.
                if (m_SelectedView != value)
                {
                    m_SelectedView = value;
                    // While paused, SelectedView_PropertyChanged ignores the events each view
                    // raises as it receives the new value, so the push to all built views
                    // completes before any callback acts.
                    m_SelectedViewChangedPaused = true;

                    // Only views already built are updated; views created later read SelectedView
                    // in their getters.
                    if (m_Actors != null)
                    {
                        ((JCVirtualCollectionView)m_Actors).SelectedExternalView = m_SelectedView;
                    }

                    if (m_CorporationInfos != null)
                    {
                        ((JCVirtualCollectionView)m_CorporationInfos).SelectedExternalView = m_SelectedView;
                    }

                    if (m_Employees != null)
                    {
                        ((JCVirtualCollectionView)m_Employees).SelectedExternalView = m_SelectedView;
                    }

                    if (m_MatterActors != null)
                    {
                        m_MatterActors.SelectedExternalView = m_SelectedView;
                    }

                    if (m_Clients != null)
                    {
                        ((JCVirtualCollectionView)m_Clients).SelectedExternalView = m_SelectedView;
                    }

                    if (m_Suppliers != null)
                    {
                        ((JCVirtualCollectionView)m_Suppliers).SelectedExternalView = m_SelectedView;
                    }
                    // Lifted before the notifications, so later user switches in any view are
                    // handled again.
                    m_SelectedViewChangedPaused = false;
                    // SelectedControlView is raised too, because the control it returns depends on
                    // SelectedView.
                    NotifyPropertyChanged(nameof(SelectedView));
                    NotifyPropertyChanged(nameof(SelectedControlView));
                }
            }
        }

        protected override FrameworkElement GetDefaultControl()
        {
            return new JCMultipleViewControl { DataContext = this }; ;
        }

        /// <summary>
        /// Picker mode, set by closeOnSelect, gets the selection title; otherwise the menu title is
        /// used.
        /// </summary>
        private string GetWindowTitle()
        {
            string windowTitle = string.Empty;
            if (m_CloseOnSelect)
            {
                windowTitle = UIStrings.ActorSelectionTitle;
            }
            else
            {
                windowTitle = UIStrings.ActorMenuTitle;
            }
            return windowTitle;
        }

        /// <summary>
        /// Set only for the span of the push loop in the SelectedView setter.
        /// </summary>
        private bool m_SelectedViewChangedPaused = false;
        /// <summary>
        /// Reacts only to SelectedExternalView changes, and other property changes of the views
        /// pass through untouched. The cast assumes each view's external view is one of the
        /// ActorViewType values this class gave it.
        /// </summary>
        private void SelectedView_PropertyChanged(Enum selectedView, PropertyChangedEventArgs e)
        {
            if (!m_SelectedViewChangedPaused && e.PropertyName == nameof(JCVirtualCollectionView.SelectedExternalView))
            {
                SelectedView = (ActorViewType)selectedView;
            }
        }
    }
}
