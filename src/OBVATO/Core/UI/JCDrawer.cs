/*
 * Declares the bindable state of a drawer control: the element shown as the drawer, whether it is
 * open or locked, which side it expands toward, and a title. The file adds no behaviour of its
 * own. Templates, styles or other code read and write these dependency properties. Direction and
 * DrawerContentTitle have the same names and defaults as those on JCDrawerHandle.
 */
using OBVATO.Utilities;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace OBVATO.Core.UI
{
    public class JCDrawer : JCCoreControl
    {
        public JCDrawer()
            : base()
        {
        }

        #region Dependency Properties

        private static readonly ContentControl DefaultDrawer = new ContentControl();
        /// <summary>
        /// Default for IsOpen, so a new drawer starts closed.
        /// </summary>
        private static readonly bool DefaultIsOpen = false;

        /// <summary>
        /// Registered without metadata, so Drawer is null until a FrameworkElement is assigned or
        /// bound.
        /// </summary>
        public static readonly DependencyProperty DrawerProperty =
            DependencyProperty.Register("Drawer", typeof(FrameworkElement), typeof(JCDrawer));

        public FrameworkElement Drawer
        {
            get { return (FrameworkElement)GetValue(DrawerProperty); }
            set { SetValue(DrawerProperty, value); }
        }

        /// <summary>
        /// Open state as a dependency property, so bindings and triggers can drive it in both
        /// directions.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(Boolean), typeof(JCDrawer), new UIPropertyMetadata(DefaultIsOpen));

        public Boolean IsOpen
        {
            get { return (Boolean)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }


        /// <summary>
        /// Defaults to false. Nothing in this class enforces the lock; anything that honours it
        /// must read this property.
        /// </summary>
        public static readonly DependencyProperty IsLockedProperty =
            DependencyProperty.Register("IsLocked", typeof(Boolean), typeof(JCDrawer), new UIPropertyMetadata(false));

        public Boolean IsLocked
        {
            get { return (Boolean)GetValue(IsLockedProperty); }
            set { SetValue(IsLockedProperty, value); }
        }


        /// <summary>
        /// Defaults to ExpandDirection.Left, the same default JCDrawerHandle uses. Of the four
        /// values, JCDrawerHandleAdorner positions a handle only for Left and Right.
        /// </summary>
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register("Direction", typeof(ExpandDirection), typeof(JCDrawer), new UIPropertyMetadata(ExpandDirection.Left));

        public ExpandDirection Direction
        {
            get { return (ExpandDirection)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        /// <summary>
        /// Defaults to String.Empty rather than null, so text bindings get an empty title instead
        /// of nothing.
        /// </summary>
        public static readonly DependencyProperty DrawerContentTitleProperty =
            DependencyProperty.Register("DrawerContentTitle", typeof(string), typeof(JCDrawer), new UIPropertyMetadata(String.Empty));

        public string DrawerContentTitle
        {
            get { return (string)GetValue(DrawerContentTitleProperty); }
            set { SetValue(DrawerContentTitleProperty, value); }
        }

        #endregion

    }
}
