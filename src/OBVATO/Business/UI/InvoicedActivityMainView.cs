/*
 * Hosts the invoiced activity report in a multiple-view control and switches between six grouped
 * views (detailed, matters, employee, employee and matter, employee and code, code) according to
 * the model's selected view type. SelectedView lazily builds the matching collection view from the
 * model's data, date range and report id, then caches it. Setting it to null drops the cache and
 * raises notifications for SelectedView and SelectedControlView, so bindings read it again and a
 * fresh view is built. A choice made in the view's external view selector is pushed to the model,
 * and when the model reports a SelectedView change the cache is cleared. While the control is
 * loaded, an Activity change reported by DataObjectNotifier resets the model and drops the view.
 */
using OBVATO.Classes;
using OBVATO.Core.DataObjects;
using OBVATO.Core.UI;
using OBVATO.Reporting.Model;
using OBVATO.Utilities;
using OBVATO.Utilities.CommonModels;
using OBVATO.Utilities.Conversion;
using OBVATO.Utilities.UserException;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace OBVATO.Business.UI
{
    public class InvoicedActivityMainView : JCCoreView
    {
        #region Members

        /// <summary>
        /// Model supplying the data, date range, report id, allowed view types and selected view
        /// type.
        /// </summary>
        private InvoicedActivityMainModel m_MainModel = null;

        /// <summary>
        /// Cached current view; null means the next read of SelectedView builds a new one.
        /// </summary>
        private JCCollectionView m_SelectedView = null;

        #endregion Members

        #region Constructor

        public InvoicedActivityMainView(InvoicedActivityMainModel model, JCContainerManager containerManager)
            : base(model.Context, containerManager)
        {
            Title = "";
            // Assigned through the property so that the model's PropertyChanged handler is
            // attached.
            MainModel = model;
        }

        #endregion Constructor

        #region Overrides

        protected override FrameworkElement GetDefaultControl()
        {
            FrameworkElement retour = new JCMultipleViewControl();
            // The DataContext is this view, so the control binds to SelectedView and
            // SelectedControlView.
            retour.DataContext = this;
            retour.Loaded += new RoutedEventHandler(control_Loaded);
            retour.Unloaded += new RoutedEventHandler(control_Unloaded);

            return retour;
        }

        void control_Unloaded(object sender, RoutedEventArgs e)
        {
            DataObjectNotifier.RemoveHandler(DataObjectNotifier_DataObjectChanged);
        }

        /// <summary>
        /// The handler is registered only while the control is loaded and removed on unload, so an
        /// unloaded view stops reacting to data changes.
        /// </summary>
        void control_Loaded(object sender, RoutedEventArgs e)
        {
            DataObjectNotifier.AddHandler(DataObjectNotifier_DataObjectChanged);
        }

        protected virtual void DataObjectNotifier_DataObjectChanged(object sender, DataObjectChangedEventArgs e)
        {
            // Only Activity changes are acted on. After Reset, nulling SelectedView makes the next
            // read rebuild the view from GetData.
            if (e.Data is Activity)
            {
                MainModel.Reset();
                this.SelectedView = null;
            }
        }

        #endregion Overrides

        #region Properties

        public InvoicedActivityMainModel MainModel
        {
            get
            {
                return m_MainModel;
            }
            set
            {
                if (m_MainModel != value)
                {
                    m_MainModel = value;

                    if (m_MainModel != null)
                    {
                        m_MainModel.PropertyChanged += new PropertyChangedEventHandler(m_MainModel_PropertyChanged);
                    }

                    NotifyPropertyChanged("MainModel");
                }
            }
        }

        void m_MainModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedView")
            {
                // Dropping the cached view makes the getter build whichever view type the model
                // now selects.
                this.SelectedView = null;
            }
        }

        public JCCollectionView SelectedView
        {
            get
            {
                //here, we will manage the right view
                if (m_SelectedView == null)
                {
                    // Each branch passes the same data, range, container manager and report id;
                    // only the class differs. For example, EmployeeCode builds
                    // InvoicedActivityEmployeCodeView.
                    switch (MainModel.SelectedView)
                    {
                        case InvoicedActivityMainModel.InvoicedActivityViewType.Detailed:
                            m_SelectedView = new InvoicedActivityDetailedView(MainModel.GetData(), MainModel.GetDateRange(), ContainerManager, MainModel.ReportSystemId);
                            break;

                        case InvoicedActivityMainModel.InvoicedActivityViewType.Matters:
                            m_SelectedView = new InvoicedActivityMatterView(MainModel.GetData(), MainModel.GetDateRange(), ContainerManager, MainModel.ReportSystemId);
                            break;

                        case InvoicedActivityMainModel.InvoicedActivityViewType.Employee:
                            m_SelectedView = new InvoicedActivityEmployeView(MainModel.GetData(), MainModel.GetDateRange(), ContainerManager, MainModel.ReportSystemId);
                            break;

                        case InvoicedActivityMainModel.InvoicedActivityViewType.EmployeeMatter:
                            m_SelectedView = new InvoicedActivityEmployeMatterView(MainModel.GetData(), MainModel.GetDateRange(), ContainerManager, MainModel.ReportSystemId);
                            break;

                        case InvoicedActivityMainModel.InvoicedActivityViewType.EmployeeCode:
                            m_SelectedView = new InvoicedActivityEmployeCodeView(MainModel.GetData(), MainModel.GetDateRange(), ContainerManager,MainModel.ReportSystemId);
                            break;

                        case InvoicedActivityMainModel.InvoicedActivityViewType.Code:
                            m_SelectedView = new InvoicedActivityCodeView(MainModel.GetData(), MainModel.GetDateRange(), ContainerManager,MainModel.ReportSystemId);
                            break;
                    }

                    // Every freshly built view allows multiple selection and lists the model's
                    // allowed view types as external views. The current type is preselected so
                    // that the selector matches the model.
                    m_SelectedView.AllowSelectionMultiple = true;
                    m_SelectedView.ExternalViews.AddRange(MainModel.AllowedView.Cast<Enum>());
                    m_SelectedView.SelectedExternalView = MainModel.SelectedView;
                    // Subscribed directly instead of through the setter, so building the view
                    // raises no SelectedView notification. The setter's -= later removes this same
                    // handler, because delegate equality compares target and method.
                    m_SelectedView.PropertyChanged += m_SelectedView_PropertyChanged;
                }

                return m_SelectedView;
            }
            set
            {
                if (m_SelectedView != value)
                {
                    if (m_SelectedView != null)
                    {
                        m_SelectedView.PropertyChanged -= new PropertyChangedEventHandler(m_SelectedView_PropertyChanged);
                    }

                    m_SelectedView = value;

                    if (m_SelectedView != null)
                    {
                        m_SelectedView.PropertyChanged += new PropertyChangedEventHandler(m_SelectedView_PropertyChanged);
                    }

                    // SelectedControlView is derived from SelectedView, so both notifications are
                    // raised and a binding on either re-reads through the getter.
                    NotifyPropertyChanged("SelectedView");
                    NotifyPropertyChanged("SelectedControlView");
                }
            }
        }

        void m_SelectedView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedExternalView")
            {
                // The selector's value is cast back to the model's enum; ExternalViews were filled
                // from AllowedView, so the values come from that enum.
                MainModel.SelectedView = (InvoicedActivityMainModel.InvoicedActivityViewType)SelectedView.SelectedExternalView;
            }
        }

        public FrameworkElement SelectedControlView
        {
            get
            {
                // Reading this triggers the lazy build when no view is cached.
                return SelectedView.ControlView;
            }
        }

        #endregion Properties
    }
}
