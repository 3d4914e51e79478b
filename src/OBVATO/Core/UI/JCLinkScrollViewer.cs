/*
 * Hosts a scrolling area and a popup list of links, and looks up template parts named ScrollViewer
 * and Popup. A click on a JCLinkScrollViewerLink bubbles up as a routed event. The handler reads
 * that link's Ref, finds the element with that name inside the ScrollViewer and scrolls it into
 * view, then closes the popup. PlacePopup is offered as a placement callback for that popup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;

namespace OBVATO.Core.UI;

public class JCLinkScrollViewer : JCCoreControl
{
    private const int DEFAULT_ANIMATION_DURATION = 200;

    public static CustomPopupPlacementCallback PopupPlacementCallback
    {
        // A new delegate is made on each read, so XAML can reference this static property as a
        // Popup's CustomPopupPlacementCallback.
        get { return new CustomPopupPlacementCallback(PlacePopup); }
    }
    
    /// <summary>
    /// Lines the popup's right edge up with the target's right edge. For a 300-wide popup on a
    /// 40-wide target, x = -300 + 40 = -260. Both entries share that point, and WPF moves on to the
    /// second entry, whose primary axis is horizontal, only if the first doesn't fit on screen.
    /// </summary>
    public static CustomPopupPlacement[] PlacePopup(Size popupSize, Size targetSize, Point offset)
    {
        var x = -popupSize.Width + targetSize.Width;
        var y = 0;

        var placementOne = new CustomPopupPlacement(new Point(x, y), PopupPrimaryAxis.Vertical);
        var placementTwo = new CustomPopupPlacement(new Point(x, y), PopupPrimaryAxis.Horizontal);

        return new CustomPopupPlacement[] { placementOne, placementTwo };
    }

    /// <summary>
    /// The default collection in this metadata would be shared by every instance, so the
    /// constructor gives each control its own.
    /// </summary>
    public static readonly DependencyProperty LinksProperty = DependencyProperty.Register(
        nameof(Links),
        typeof(JCLinkScrollViewerLinks),
        typeof(JCLinkScrollViewer),
        new UIPropertyMetadata(new JCLinkScrollViewerLinks()));

    public JCLinkScrollViewerLinks Links
    {
        get => (JCLinkScrollViewerLinks)GetValue(LinksProperty);
        set => SetValue(LinksProperty, value);
    }

    public static readonly DependencyProperty CommandsProperty = DependencyProperty.Register(
        nameof(Commands),
        typeof(FrameworkElement),
        typeof(JCLinkScrollViewer),
        new UIPropertyMetadata(null));

    public FrameworkElement Commands
    {
        get => (FrameworkElement)GetValue(CommandsProperty);
        set => SetValue(CommandsProperty, value);
    }

    public static DependencyProperty VerticalOffsetProperty =
        DependencyProperty.RegisterAttached("VerticalOffset", typeof(double), typeof(JCLinkScrollViewer),
            new UIPropertyMetadata(0.0, OnVerticalOffsetChanged));

    public JCLinkScrollViewer()
    {
        Links = new JCLinkScrollViewerLinks();

        // Links raise a bubbling routed event, so this one handler catches clicks from any link
        // below this control in the tree.
        this.AddHandler(JCLinkScrollViewerLink.LinkScrollViewerLinkClickedEvent, new RoutedEventHandler(OnLinkItemClicked));
    }

    public void ScrollTo(string name)
    {
        // Forces the template to be applied so FindName can reach the ScrollViewer part even
        // before the first layout pass. A name that matches no element leaves the scroll position
        // unchanged.
        ApplyTemplate();
        var scrollViewer = Template.FindName("ScrollViewer", this) as ScrollViewer;
        var element = new JCVisualTreeHelper(scrollViewer).FindChildWithName(name) as FrameworkElement;

        if (element != null)
            BringIntoView(scrollViewer, element);
    }

    /// <summary>
    /// ScrollViewer.VerticalOffset is read-only, so this attached property carries each new value,
    /// animated or set, into ScrollToVerticalOffset.
    /// </summary>
    private static void OnVerticalOffsetChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
    {
        if (target is ScrollViewer scrollViewer)
            scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
    }

    private void OnLinkItemClicked(object sender, RoutedEventArgs e)
    {
        // OriginalSource is the link itself, because the link raises the event with itself as the
        // source.
        var itemRef = ((JCLinkScrollViewerLink)e.OriginalSource).Ref;

        ScrollTo(itemRef);
        var popup = Template.FindName("Popup", this) as Popup;

        if (popup != null)
            popup.IsOpen = false;
    }

    /// <summary>
    /// FrameworkElement.BringIntoView asks the enclosing ScrollViewer to scroll until the element
    /// is visible.
    /// </summary>
    private void BringIntoView(ScrollViewer scrollViewer, FrameworkElement element)
    {
        var viewableArea = new Rect(new Point(0, 0), scrollViewer.RenderSize);

        element.TransformToAncestor(scrollViewer).TransformBounds(viewableArea);
        element.BringIntoView();
    }

    private void AnimateOffset(ScrollViewer scrollViewer, double offset)
    {
        var dblAnim = new DoubleAnimation();
        var storyboard = new Storyboard();
        var currentOffset = scrollViewer.VerticalOffset;
        var scrollTo = currentOffset + offset;

        if (scrollTo > scrollViewer.ScrollableHeight)
            scrollTo = scrollViewer.ScrollableHeight;

        dblAnim.From = currentOffset;
        dblAnim.To = scrollTo;
        dblAnim.Duration = new Duration(new TimeSpan(0, 0, 0, 0, DEFAULT_ANIMATION_DURATION));
        dblAnim.EasingFunction = new SineEase();

        storyboard.Children.Add(dblAnim);

        Storyboard.SetTarget(dblAnim, scrollViewer);
        Storyboard.SetTargetProperty(dblAnim, new PropertyPath(VerticalOffsetProperty));

        storyboard.Begin();
    }
}

/// <summary>
/// A non-generic subclass gives XAML a concrete collection type it can create and hold as the Links
/// value.
/// </summary>
public class JCLinkScrollViewerLinks : System.Collections.ObjectModel.ObservableCollection<JCLinkScrollViewerLink>
{

}
