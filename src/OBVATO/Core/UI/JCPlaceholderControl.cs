/*
 * Holds placeholder text with its alignment and wrapping, optional placeholder content and a hover
 * switch for its template to show. A mouse press anywhere on the control moves keyboard focus to
 * the first focusable element inside its Content. The constructor attaches the mouse handler, and
 * each IsReadOnly change detaches or reattaches it, so clicking a read-only placeholder doesn't
 * move focus.
 */
using System;
using System.Windows;
using System.Windows.Threading;

namespace OBVATO.Core.UI;

public class JCPlaceholderControl : JCCoreControl
{
    public static readonly DependencyProperty PlaceholderTextProperty = DependencyProperty.Register(
        nameof(PlaceholderText),
        typeof(string),
        typeof(JCPlaceholderControl),
        new UIPropertyMetadata(""));

    public string PlaceholderText
    {
        get => (string)GetValue(PlaceholderTextProperty);
        set => SetValue(PlaceholderTextProperty, value);
    }

    public static readonly DependencyProperty PlaceholderTextAlignmentProperty = DependencyProperty.Register(
        nameof(PlaceholderTextAlignment),
        typeof(TextAlignment),
        typeof(JCPlaceholderControl),
        new UIPropertyMetadata(TextAlignment.Left));

    public TextAlignment PlaceholderTextAlignment
    {
        get => (TextAlignment)GetValue(PlaceholderTextAlignmentProperty);
        set => SetValue(PlaceholderTextAlignmentProperty, value);
    }

    public static readonly DependencyProperty PlaceholderTextWrapProperty = DependencyProperty.Register(
        nameof(PlaceholderTextWrap),
        typeof(TextWrapping),
        typeof(JCPlaceholderControl),
        new UIPropertyMetadata(TextWrapping.NoWrap));

    public TextWrapping PlaceholderTextWrap
    {
        get => (TextWrapping)GetValue(PlaceholderTextWrapProperty);
        set => SetValue(PlaceholderTextWrapProperty, value);
    }

    public static readonly DependencyProperty PlaceholderContentProperty = DependencyProperty.Register(
        nameof(PlaceholderContent),
        typeof(object),
        typeof(JCPlaceholderControl),
        new UIPropertyMetadata(null));

    public object PlaceholderContent
    {
        get => GetValue(PlaceholderContentProperty);
        set => SetValue(PlaceholderContentProperty, value);
    }

    /// <summary>
    /// True unless set, so the template's hover feedback is on by default.
    /// </summary>
    public static readonly DependencyProperty ShowHoveringProperty = DependencyProperty.Register(
        nameof(ShowHovering),
        typeof(bool),
        typeof(JCPlaceholderControl),
        new UIPropertyMetadata(true));

    public bool ShowHovering
    {
        get => (bool)GetValue(ShowHoveringProperty);
        set => SetValue(ShowHoveringProperty, value);
    }

    public JCPlaceholderControl()
    {
        MouseDown += Placeholder_MouseDown;
    }

    private void Placeholder_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // Content that isn't a UIElement, or holds nothing focusable, leaves focus where it is.
        // The Focus call is queued at ApplicationIdle priority, so it runs only after the
        // mouse-down event and its default handling have finished.
        if (new JCVisualTreeHelper(Content as UIElement).FindFirstFocusableElement() is UIElement focusableElement)
            focusableElement.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action<UIElement>(x => x.Focus()), focusableElement);
    }

    /// <summary>
    /// Runs only when IsReadOnly actually changes value, so each removal here is paired with an
    /// earlier addition. The handler follows the new value: read-only removes it, editable adds it
    /// back.
    /// </summary>
    protected override void OnIsReadOnlyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is JCPlaceholderControl control)
        {
            if (control.IsReadOnly)
            {
                control.MouseDown -= control.Placeholder_MouseDown;
            }
            else
            {
                control.MouseDown += control.Placeholder_MouseDown;
            }
        }
    }
}
