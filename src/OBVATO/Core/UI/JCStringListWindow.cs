using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Overlay hosting a business-object data grid stretched to fill the window.
    /// </summary>
    public class JCStringListWindow : JCOverlay
    {
        #region Constructors and destructor

        public JCStringListWindow()
            : base()
        {
            m_StringListControl = new JCBusinessObjectDatagrid();
            m_StringListControl.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
            m_StringListControl.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;
            // The grid is assigned as the window content before the default 800 by 600 size is
            // set.
            this.Control = m_StringListControl;
            this.Height = 600;
            this.Width = 800;
        }

        #endregion Constructors and destructor

        /// <summary>
        /// Gets a reference to the StringListControl included in this window.
        /// </summary>
        /// <remarks>You must set the ItemsSource on this control to a list of string types.</remarks>
        public JCBusinessObjectDatagrid StringListControl
        {
            get
            {
                return m_StringListControl;
            }
        }

        #region Fields (1)

        private JCBusinessObjectDatagrid m_StringListControl;

        #endregion Fields 

    }
}
