/*
 * Code-behind for a web notes control whose constructor only builds the XAML content, with a
 * private logger created the first time it is read.
 */
using OBVATO.Utilities.Logging;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Interaction logic for WebNotesControl.xaml
    /// </summary>
    public partial class WebNotesControl
    {
        #region Variables

        private Logger m_logger;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public WebNotesControl()
            : base()
        {
            InitializeComponent();
        }

        #endregion

        #region Properties

        #region Log

        private Logger Log
        {
            get
            {
                // The logger is fetched under the name "WebNotesControl" on first read and cached
                // in m_logger, so every later read returns the same instance.
                if (m_logger == null)
                    m_logger = Logger.GetLogger("WebNotesControl");
                return m_logger;
            }
        }

        #endregion

        #endregion
    }
}
