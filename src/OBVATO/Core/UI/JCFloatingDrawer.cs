/*
 * Adds two dependency properties to JCDrawer: DrawerSize and DrawerOrientation. Nothing in this
 * class reads them, so they serve styles and bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    public class JCFloatingDrawer : JCDrawer
    {
        /// <summary>
        /// Registered without metadata, so DrawerSize defaults to 0.0 and has no change callback;
        /// DrawerOrientation defaults to Horizontal.
        /// </summary>
        public static readonly DependencyProperty DrawerSizeProperty = DependencyProperty.Register("DrawerSize", typeof(Double), typeof(JCFloatingDrawer));
        public static readonly DependencyProperty DrawerOrientationProperty = DependencyProperty.Register("DrawerOrientation", typeof(Orientation), typeof(JCFloatingDrawer), new UIPropertyMetadata(Orientation.Horizontal));

        public double DrawerSize
        {
            get { return (double)GetValue(DrawerSizeProperty); }
            set { SetValue(DrawerSizeProperty, value); }
        }

        public Orientation DrawerOrientation
        {
            get { return (Orientation)GetValue(DrawerOrientationProperty); }
            set { SetValue(DrawerOrientationProperty, value); }
        }
    }
}
