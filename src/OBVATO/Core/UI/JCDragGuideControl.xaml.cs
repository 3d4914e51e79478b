/*
 * Provides a Canvas whose children come from its XAML part, plus one Orientation dependency
 * property that defaults to Vertical. The markup and any styles can read that value to decide how
 * the guide is laid out.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Interaction logic for JCDragGuideControl.xaml
    /// </summary>
    public partial class JCDragGuideControl : Canvas
    {
        public JCDragGuideControl()
        {
            // Loads the markup-defined children. Nothing named in the XAML exists before this
            // call.
            InitializeComponent();
        }

        #region DependencyProperties

        /// <summary>
        /// Registered with UIPropertyMetadata, so a guide that never sets it reports
        /// Orientation.Vertical.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(JCDragGuideControl), new UIPropertyMetadata(Orientation.Vertical));

        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        #endregion
    }
}
