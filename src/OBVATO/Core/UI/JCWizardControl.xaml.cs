/*
 * Code-behind for a JCCoreControl-derived control that loads its XAML on construction and exposes
 * a bindable Boolean VisibleToolBar dependency property defaulting to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace OBVATO.Core.UI
{
    public partial class JCWizardControl : JCCoreControl
    {
        /// <summary>
        /// The registered name must match the wrapper's name so XAML and bindings resolve it; true
        /// applies until something sets a value.
        /// </summary>
        public static readonly DependencyProperty VisibleToolBarProperty = DependencyProperty.Register("VisibleToolBar", typeof(Boolean), typeof(JCWizardControl), new UIPropertyMetadata(true));
        /// <summary>
        /// The wrapper just forwards to GetValue/SetValue; bindings and XAML setters bypass it, so
        /// extra logic here would not run for them.
        /// </summary>
        public Boolean VisibleToolBar
        {
            get { return (Boolean)GetValue(VisibleToolBarProperty); }
            set { SetValue(VisibleToolBarProperty, value); }
        }
        public JCWizardControl()
            : base()
        {
            this.InitializeComponent();
        }
    }
}
