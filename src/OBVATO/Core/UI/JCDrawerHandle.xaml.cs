/*
 * Defines a toggle button, laid out in XAML, that serves as a drawer's handle. It carries the side
 * the drawer opens toward and a title that its markup can show. JCDrawerHandleAdorner creates one
 * and fills in both values from its own constructor arguments.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    // Interaction logic for JCDrawerHandle.xaml
    public partial class JCDrawerHandle : System.Windows.Controls.Primitives.ToggleButton
    {
        public JCDrawerHandle() 
        {
            // Builds the button's visual content from the XAML part before any property is read by
            // it.
            InitializeComponent();
        }

        #region DependencyProperties

        /// <summary>
        /// Defaults to Left. The adorner passes its direction in through the object initializer,
        /// but it keeps its own copy for layout.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register("Direction", typeof(ExpandDirection), typeof(JCDrawerHandle), new UIPropertyMetadata(ExpandDirection.Left));

        public ExpandDirection Direction
        {
            get { return (ExpandDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }


        /// <summary>
        /// Starts as an empty string, so a handle created without a title shows no text rather than
        /// a null.
        /// </summary>
        public static readonly DependencyProperty DrawerContentTitleProperty =
            DependencyProperty.Register("DrawerContentTitle", typeof(string), typeof(JCDrawerHandle), new UIPropertyMetadata(string.Empty));

        public string DrawerContentTitle
        {
            get { return (string)GetValue(DrawerContentTitleProperty); }
            set { SetValue(DrawerContentTitleProperty, value); }
        }

        #endregion

    }
}
