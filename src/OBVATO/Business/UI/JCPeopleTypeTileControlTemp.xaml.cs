/*
 * Tile that grows from a 3 by 3 to a 6 by 6 span when its button is clicked, and shrinks back once
 * keyboard focus leaves it; m_IsOpen keeps repeated clicks from resizing it again.
 */
using OBVATO.Core.UI;
using System.Windows.Controls;
using System.Windows.Input;

namespace OBVATO.Business.UI
{
    /// <summary>
    /// Interaction logic for JCPeopleTypeTileControlTemp.xaml
    /// </summary>
    public partial class JCPeopleTypeTileControlTemp : JCTileControl
    {
        private bool m_IsOpen;
        public JCPeopleTypeTileControlTemp()
        {
            InitializeComponent();
            m_IsOpen = false;
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!m_IsOpen)
            {
                m_IsOpen = true;
                HeightSpan = 6;
                WidthSpan = 6;
            }
        }

        private void JCTileControl_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // LostKeyboardFocus also bubbles up when focus moves between child elements, so the
            // tile stays open until focus has left it entirely.
            if (m_IsOpen && !IsKeyboardFocused && !IsKeyboardFocusWithin)
            {
                m_IsOpen = false;
                HeightSpan = 3;
                WidthSpan = 3;

            }
        }
    }
}
