/*
 * Base for views that pair a WPF control with an API client and a container for hosting.
 * ControlView is built lazily through the virtual GetDefaultControl, and its Loaded and Unloaded
 * events are routed to virtual handlers. The setter moves these subscriptions when the control is
 * replaced. ContainerManager is also created lazily, and its container closing event is attached
 * through WeakEventManager and routed to OnWindowClosing. Subclasses override GetDefaultControl
 * for their own control and the handlers for load, unload and closing. Title and SubTitle never
 * return null.
 */
using System.Windows;
using OBVATO.Core.UI;
using OBVATO.Utilities;
using OBVATO.WebApi.Client;
using System.ComponentModel;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Represents a view (defined by a control) connected to an API.
    /// </summary>
    public class WebCoreView: JCBaseModel
    {
        /// <summary>
        /// Passing null leaves the manager unset, because the setter sees no change; the getter
        /// then creates one on first read.
        /// </summary>
        public WebCoreView(WebAPIClient api, JCContainerManager containerManager = null)
        {
            API = api;
            ContainerManager = containerManager;
        }

        #region Public - Properties

        /// <summary>
        /// Get/Set the title of the view
        /// </summary>
        public string Title
        {
            get
            {
                // Null is returned as "" so bindings and window titles always receive a string.
                return m_Title != null ? m_Title : "";
            }
            set
            {
                if (m_Title != value)
                {
                    m_Title = value;
                    NotifyPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Get/Set the sub title of the view
        /// </summary>
        public string SubTitle
        {
            get
            {
                return m_SubTitle != null ? m_SubTitle : "";
            }
            set
            {
                if (m_SubTitle != value)
                {
                    m_SubTitle = value;
                    NotifyPropertyChanged("SubTitle");
                }
            }
        }

        /// <summary>
        /// Get/Set the statusbar description of the view
        /// </summary>
        public string StatusBar
        {
            get
            {
                // Unlike Title and SubTitle, this can return null.
                return m_StatusBar;
            }
            set
            {
                if (m_StatusBar != value)
                {
                    m_StatusBar = value;
                    NotifyPropertyChanged("StatusBar");
                }
            }
        }

        /// <summary>
        /// Get/set the control displayed by this view model.
        /// </summary>
        public FrameworkElement ControlView
        {
            get
            {
                // The control is built once; if GetDefaultControl returns null, the getter tries
                // again on every read.
                if (m_ControlView == null)
                {
                    m_ControlView = GetDefaultControl();
                    if (m_ControlView != null)
                    {
                        // Hooking these events is what makes OnControlViewLoaded and
                        // OnControlViewUnloaded run in subclasses.
                        m_ControlView.Loaded += OnControlViewLoaded;
                        m_ControlView.Unloaded += OnControlViewUnloaded;
                    }
                }
                return m_ControlView;
            }
            set
            {
                if (m_ControlView != value)
                {
                    // The old control is unhooked first, so a replaced control no longer calls
                    // this view's handlers.
                    if (m_ControlView != null)
                    {
                        m_ControlView.Loaded -= OnControlViewLoaded;
                        m_ControlView.Unloaded -= OnControlViewUnloaded;
                    }
                    m_ControlView = value;
                    if (m_ControlView != null)
                    {
                        m_ControlView.Loaded += OnControlViewLoaded;
                        m_ControlView.Unloaded += OnControlViewUnloaded;
                    }
                    // Only the setter notifies; the lazy creation in the getter raises no change
                    // notification.
                    NotifyPropertyChanged("ControlView");
                }
            }
        }

        /// <summary>
        /// Called when the preview control is loaded
        /// </summary>
        protected virtual void OnControlViewLoaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Called when the preview control is unloaded
        /// </summary>
        protected virtual void OnControlViewUnloaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Control displayed by this view model.
        /// </summary>
        protected FrameworkElement m_ControlView { get; private set; }

        /// <summary>
        /// Get/Set the client API connected to the server
        /// </summary>
        public WebAPIClient API { get; set; }

        /// <summary>
        /// Get/Set the container manager 
        /// </summary>
        public JCContainerManager ContainerManager
        {
            get
            {
                // A default manager is created on first use so subclasses can call ShowModal or
                // CloseContainer without setting one.
                if (m_ContainerManager == null)
                {
                    m_ContainerManager = new JCContainerManager();
                    // A weak handler keeps the container model from holding this view alive
                    // through the closing event.
                    WeakEventManager<ContainerModel, CancelEventArgs>.AddHandler(m_ContainerManager.ContainerModel, "OnContainerClosing", new System.EventHandler<CancelEventArgs>(OnWindowClosing));
                }
                return m_ContainerManager;
            }
            set
            {
                if (m_ContainerManager != value)
                {
                    if(m_ContainerManager != null)
                    {
                        // The closing handler is detached from the old manager's container before
                        // the new one is attached.
                        WeakEventManager<ContainerModel, CancelEventArgs>.RemoveHandler(m_ContainerManager.ContainerModel, "OnContainerClosing", new System.EventHandler<CancelEventArgs>(OnWindowClosing));
                    }
                    m_ContainerManager = value;
                    if (m_ContainerManager != null)
                    {
                        WeakEventManager<ContainerModel, CancelEventArgs>.AddHandler(m_ContainerManager.ContainerModel, "OnContainerClosing", new System.EventHandler<CancelEventArgs>(OnWindowClosing));
                    }
                    NotifyPropertyChanged("ContainerManager");
                }
            }
        }

        /// <summary>
        /// Get/Set the unique identifier tag for the this model.
        /// </summary>
        public string ModelUniqueTag
        {
            get
            {
                return m_ModelUniqueTag;
            }
            set
            {
                if (m_ModelUniqueTag != value)
                {
                    m_ModelUniqueTag = value;
                    NotifyPropertyChanged("ModelUniqueTag");
                }
            }
        }
        #endregion

        #region Protected - Methods
        protected virtual FrameworkElement GetDefaultControl()
        {
            // The default control is an unavailable placeholder bound to this view.
            return new JCUnavailableControl() { DataContext = this };
        }

        /// <summary>
        /// Does nothing by default; an override can set e.Cancel to keep the container open.
        /// </summary>
        protected virtual void OnWindowClosing(object sender, CancelEventArgs e)
        {
        }
        #endregion

        #region Private - Properties

        private string m_Title;
        private string m_SubTitle;
        private string m_StatusBar;

        private JCContainerManager m_ContainerManager;
        private string m_ModelUniqueTag;
        #endregion
    }
}
