/*
 * Control holding a Label text, an optional Toolbar element and an IsExpanded flag as dependency
 * properties. None has a change callback, so the class only stores them for templates and
 * bindings.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    public class JCLabeledContent : JCCoreControl
    {
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register("Label", typeof(string), typeof(JCLabeledContent));
        /// <summary>
        /// Typed as FrameworkElement so any element can serve as the toolbar; it defaults to null.
        /// </summary>
        public static readonly DependencyProperty ToolbarProperty = DependencyProperty.Register("Toolbar", typeof(FrameworkElement), typeof(JCLabeledContent));
        /// <summary>
        /// Defaults to true rather than false.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(JCLabeledContent), new PropertyMetadata(true));
        
        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public FrameworkElement Toolbar
        {
            get { return (FrameworkElement)GetValue(ToolbarProperty); }
            set { SetValue(ToolbarProperty, value); }
        }

        public bool IsExpanded
        {
            get { return (bool)GetValue(IsExpandedProperty); }
            set { SetValue(IsExpandedProperty, value); }
        }
    }
}
