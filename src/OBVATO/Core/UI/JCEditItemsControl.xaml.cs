/*
 * Items editor code-behind that ties the enabled state of its scroll viewer's content to the
 * selected item's data dirty flag.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Threading;

namespace OBVATO.Core.UI {
  public partial class JCEditItemsControl : JCCoreControl {
    public JCEditItemsControl() {
      this.InitializeComponent();
    }

    private void ScrollViewer_Initialized(object sender, System.EventArgs e) {
      if (sender is ScrollViewer) {
        ScrollViewer scrollViewer = sender as ScrollViewer;
        if (scrollViewer.Content is FrameworkElement) {
          FrameworkElement frameworkElement = scrollViewer.Content as FrameworkElement;
          // Path resolves against the content's DataContext; content that is not a
          // FrameworkElement gets no binding.
          frameworkElement.SetBinding(UIElement.IsEnabledProperty, new Binding("SelectedItem.Data.IsDirty") { Converter = new JCInverseBooleanConverter() });
        }
      }
    }
  }
}
