using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// ViewModel for the JCPreviewControl
    /// </summary>
    public class JCPreviewModel : JCBaseModel
    {
        private object m_PreviewData;
        private bool m_IsOpen;
        private bool m_IsEditable;
        /// <summary>
        /// Starts locked, so the preview is closed until it is opened.
        /// </summary>
        private bool m_IsLocked = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="JCPreviewModel"/> class.
        /// </summary>
        public JCPreviewModel()
        {

        }

        /// <summary>
        /// Gets or sets the preview data.
        /// </summary>
        /// <value>
        /// The preview data.
        /// </value>
        public object PreviewData
        {
            get { return m_PreviewData; }
            set
            {
                if (m_PreviewData != value)
                {
                    m_PreviewData = value;
                    NotifyPropertyChanged("PreviewData");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [opened first time].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [opened first time]; otherwise, <c>false</c>.
        /// </value>
        public bool OpenedFirstTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is open or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is open; otherwise, <c>false</c>.
        /// </value>
        public bool IsOpen
        {
            get { return m_IsOpen; }
            set
            {
                if (m_IsOpen != value)
                {
                    m_IsOpen = value;
                    NotifyPropertyChanged("IsOpen");
                }

                // Opening, even when already open, marks the first open and unlocks.
                if (m_IsOpen)
                {
                    OpenedFirstTime = true;
                    IsLocked = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is locked or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is locked; otherwise, <c>false</c>.
        /// </value>
        public bool IsLocked
        {
            get { return m_IsLocked; }
            set
            {
                if (m_IsLocked != value)
                {
                    m_IsLocked = value;
                    NotifyPropertyChanged("IsLocked");
                }

                // Locking forces the preview closed and resets OpenedFirstTime; IsOpen and
                // IsLocked set each other, but the change checks stop the loop.
                if (m_IsLocked)
                {
                    IsOpen = false;
                    OpenedFirstTime = false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is editable.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is editable; otherwise, <c>false</c>.
        /// </value>
        public bool IsEditable
        {
            get { return m_IsEditable; }
            set
            {
                if (m_IsEditable != value)
                {
                    m_IsEditable = value;
                    NotifyPropertyChanged("IsEditable");
                }
            }
        }
    }
}
