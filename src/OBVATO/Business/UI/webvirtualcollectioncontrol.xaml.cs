/*
 * Code-behind for a web virtual collection control that builds its XAML content, exposes a
 * bindable VisibleToolBar flag and keeps a private logger created on first use.
 */
using System.Windows;
using OBVATO.Utilities.Logging;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Control for virtual collection web
    /// </summary>
    public partial class WebVirtualCollectionControl
    {
        #region Variables

        private Logger m_logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public WebVirtualCollectionControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        #region Display

        /// <summary>
        /// Registers VisibleToolBar as a bool dependency property with a default of true, so it can
        /// be bound or styled and reads true until something sets it.
        /// </summary>
        public static readonly DependencyProperty VisibleToolBarProperty = DependencyProperty.Register("VisibleToolBar", typeof(bool), typeof(WebVirtualCollectionControl), new UIPropertyMetadata(true));

        /// <summary>
        /// Plain wrapper over the dependency property; bindings and styles call GetValue and
        /// SetValue directly, so logic added to these accessors would not run for them.
        /// </summary>
        public bool VisibleToolBar
        {
            get
            {
                return (bool)GetValue(VisibleToolBarProperty);
            }
            set
            {
                SetValue(VisibleToolBarProperty, value);
            }
        }

        #endregion

        #region Log

        private Logger Log
        {
            get
            {
                // Fetched under the name "WebVirtualCollectionControl" on first read and cached in
                // m_logger for later reads.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("WebVirtualCollectionControl");
                return m_logger;
            }
        }

        #endregion

        #endregion
    }
}
