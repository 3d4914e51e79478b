/*
 * A clickable link holding a Ref string that names a target element. It turns the Click of its
 * template's Button into the bubbling LinkScrollViewerLinkClicked routed event, with the link as
 * the source. JCLinkScrollViewer catches that event and scrolls to the name in Ref.
 */
using System.Windows;
using System.Windows.Controls;
using OBVATO.Core.UI;

namespace OBVATO.Core.UI;

public class JCLinkScrollViewerLink : JCCoreControl
{
    public static readonly DependencyProperty RefProperty = DependencyProperty.Register(
        nameof(Ref), typeof(string), typeof(JCLinkScrollViewerLink));

    public static readonly RoutedEvent LinkScrollViewerLinkClickedEvent = EventManager.RegisterRoutedEvent(
        "LinkScrollViewerLinkClicked", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(JCLinkScrollViewerLink));

    public event RoutedEventHandler LinkScrollViewerLinkClicked
    {
        add { AddHandler(LinkScrollViewerLinkClickedEvent, value); }
        remove { RemoveHandler(LinkScrollViewerLinkClickedEvent, value); }
    }

    public string Ref
    {
        get => (string)GetValue(RefProperty);
        set => SetValue(RefProperty, value);
    }

    public override void OnApplyTemplate()
    {
        // The template must contain a Button named Button, or the cast or the Click subscription
        // throws.
        var button = (Button)GetTemplateChild("Button");
        button.Click += Button_Click;
        base.OnApplyTemplate();
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // Passing this as the source makes OriginalSource the link, which the catching handler
        // casts in order to read Ref.
        var eventArgs = new RoutedEventArgs(LinkScrollViewerLinkClickedEvent, this);
        RaiseEvent(eventArgs);
    }
}
