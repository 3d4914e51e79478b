/*
 * Extension and attached-property helpers for WPF elements: searches of the visual tree by type,
 * name, focusability or binding path, walks up to ancestors, rendering an element to a bitmap, and
 * three attached behaviours. The searches by type, name and focusability share one guard that
 * returns null or an empty collection unless the start is a Visual or Visual3D, the only kinds
 * VisualTreeHelper accepts. Downward searches are depth-first in child order, so the first match
 * is the one a pre-order walk meets first. ControlUniqueTag is read by CoreHelpCommand to pick a
 * help page. DelayedWidth and DelayedProgress turn value changes into short animations, and
 * CanExecuteCommand keeps IsEnabled in step with a command.
 */
using OBVATO.Utilities.Helpers;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace OBVATO.Core.UI
{
    public static class ControlExtension
    {
        /// <summary>
        /// Attached string identifier, empty by default; the help lookup treats an empty value as
        /// no tag and keeps walking.
        /// </summary>
        public static readonly DependencyProperty ControlUniqueTagProperty =
            DependencyProperty.RegisterAttached("ControlUniqueTag", typeof(string),
            typeof(ControlExtension),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Returns the first descendant assignable to T, depth-first: a child that doesn't match
        /// has its whole subtree searched before the next sibling is tested, and the start element
        /// itself is never tested. Example: with children A (a Grid holding a Button) and B (a
        /// Button), GetVisualChild&lt;Button&gt; returns the button inside A.
        /// </summary>
        public static T GetVisualChild<T>(this DependencyObject visual) where T : DependencyObject
        {
            if (visual == null || (!(visual is Visual) && !(visual is Visual3D)))
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(visual);

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visual, i);
                T t = child as T;

                if (null == t)
                    t = child.GetVisualChild<T>();

                if (t != null)
                    return t;
            }

            return null;
        }

        /// <summary>
        /// Same depth-first walk as the generic version, but the match is on the exact runtime
        /// type, so instances of subclasses of childType are not returned.
        /// </summary>
        public static DependencyObject GetVisualChild(this DependencyObject visual, Type childType)
        {
            if (visual == null || (!(visual is Visual) && !(visual is Visual3D)))
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(visual);

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visual, i);

                if (child != null)
                {
                    if (child.GetType() == childType)
                        return child;

                    child = child.GetVisualChild(childType);
                    if (child != null && child.GetType() == childType)
                        return child;
                }
            }

            return null;
        }


        /// <summary>
        /// Walks up one parent at a time and returns the nearest ancestor that is a T, never the
        /// element itself; past the root the parent is null and the guard returns null. With T =
        /// DependencyObject it returns the immediate parent, which GetControlHierarchy relies on.
        /// </summary>
        public static T GetVisualParent<T>(this DependencyObject child) where T : DependencyObject
        {
            if (child == null || (!(child is Visual) && !(child is Visual3D)))
            {
                return null;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(child);

            if (parent is T t)
            {
                return t;
            }
            else
            {
                return parent.GetVisualParent<T>();
            }
        }

        /// <summary>
        /// Collects every descendant of type T in pre-order, a parent before its own descendants,
        /// without the start element. Each level builds its own collection that the caller copies
        /// in, so one collection is allocated per visited node.
        /// </summary>
        public static Collection<T> GetVisualChildren<T>(this DependencyObject visual) where T : DependencyObject
        {
            Collection<T> children = new Collection<T>();

            if (visual == null || (!(visual is Visual) && !(visual is Visual3D)))
            {
                return children;
            }

            int count = VisualTreeHelper.GetChildrenCount(visual);

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visual, i);
                if (child as T != null)
                    children.Add(child as T);

                foreach (T item in GetVisualChildren<T>(child)) 
                {
                    children.Add(item);    
                }
            }

            return children;
        }

        /// <summary>
        /// Depth-first search for the first descendant FrameworkElement whose Name equals name by
        /// ordinal, case-sensitive comparison; children that aren't FrameworkElements are not
        /// matched but their subtrees are still searched.
        /// </summary>
        public static UIElement GetVisualChildWithName(this DependencyObject visual, string name)
        {
            if (visual == null || (!(visual is Visual) && !(visual is Visual3D)))
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(visual);
            UIElement foundElement = null;

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visual, i);
                if (child is FrameworkElement element && name.Equals(element.Name))
                {
                    foundElement = element;
                    break;
                }

                foundElement = child.GetVisualChildWithName(name);
                if (foundElement != null)
                    break;
            }

            return foundElement;
        }

        /// <summary>
        /// Gathers all named matches in pre-order. A child that isn't a FrameworkElement becomes
        /// null here, and the guard in the recursive call returns an empty collection for it, so
        /// its subtree is not searched.
        /// </summary>
        public static Collection<FrameworkElement> GetVisualChildrenWithName(this DependencyObject visual, string name) 
        {
            Collection<FrameworkElement> children = new Collection<FrameworkElement>();

            if (visual == null || (!(visual is Visual) && !(visual is Visual3D)))
            {
                return children;
            }

            int count = VisualTreeHelper.GetChildrenCount(visual);

            for (int i = 0; i < count; i++)
            {
                FrameworkElement child = VisualTreeHelper.GetChild(visual, i) as FrameworkElement;
                if (child != null && name.Equals(child.Name))
                {
                    children.Add(child);
                }

                foreach (FrameworkElement child1 in child.GetVisualChildrenWithName(name))
                {
                    children.Add(child1);
                }
            }

            return children;
        }

        /// <summary>
        /// Returns the nearest ancestor FrameworkElement with the given Name, or null once the walk
        /// passes the root.
        /// </summary>
        public static UIElement GetVisualParentWithName(this DependencyObject visual, string name)
        {
            if (visual == null || (!(visual is Visual) && !(visual is Visual3D)))
            {
                return null;
            }

            DependencyObject parent = VisualTreeHelper.GetParent(visual);
            if (parent is FrameworkElement element && name.Equals(element.Name))
                return element;
            else
                return parent.GetVisualParentWithName(name);
        }

        /// <summary>
        /// Returns the first element met depth-first whose Focusable is true; IsVisible and
        /// IsEnabled are not checked, and the start element is skipped.
        /// </summary>
        public static UIElement FindFirstFocusableElement(this DependencyObject visual)
        {
            if (visual == null || (!(visual is Visual) && !(visual is Visual3D)))
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(visual);
            UIElement foundElement = null;

            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(visual, i);
                if (child is UIElement element && element.Focusable)
                {
                    foundElement = element;
                    break;
                }

                foundElement = child.FindFirstFocusableElement();
                if (foundElement != null)
                    break;
            }

            return foundElement;
        }

        /// <summary>
        /// Returns the element followed by its ancestors up to the root, nearest first, so index 0
        /// is visual itself; this order lets the help command prefer the tag closest to the focused
        /// element. A null or non-visual start yields a one-item list holding just it.
        /// </summary>
        public static IList<DependencyObject> GetControlHierarchy(DependencyObject visual)
        {
            IList<DependencyObject> result = new List<DependencyObject>
            {
                visual
            };
            // The type pattern fails on null, which ends the loop at the root.
            while (visual.GetVisualParent<DependencyObject>() is DependencyObject parent)
            {
                result.Add(parent);
                visual = parent;
            }
            return result;
        }

        /// <summary>
        /// Returns each element in the subtree, root included, that has a Binding whose Path equals
        /// propertyName, either directly or inside a MultiBinding or PriorityBinding. Results are
        /// in pre-order. The predicate's Contains check stops root from being added again when
        /// several of its bindings match, so an element appears at most once.
        /// </summary>
        public static List<object> GetBindingSourcesRecursive(this DependencyObject root, string propertyName)
        {
            List<object> sources = new List<object>();
            List<BindingBase> bindings = DependencyObjectHelper.GetBindingObjects(root);

            // Path comparison is exact and ordinal, so "Name" matches neither "Item.Name" nor
            // "name".
            Predicate<Binding> bindingPredicate = (b) => { return b.Path != null && b.Path.Path == propertyName && !sources.Contains(root); };

            foreach (BindingBase bindingb in bindings)
            {
                if (bindingb is Binding)
                {
                    if (bindingPredicate((Binding)bindingb))
                    {
                        sources.Add(root);
                    }
                }
                else if (bindingb is MultiBinding multi)
                {
                    // Each inner binding is tested on its own; one match is enough to add root.
                    foreach (BindingBase bb in multi.Bindings)
                    {
                        Binding bind = (Binding)bb;
                        if (bindingPredicate(bind))
                        {
                            sources.Add(root);
                        }
                    }
                }
                else if (bindingb is PriorityBinding priority)
                {
                    foreach (BindingBase bb in priority.Bindings)
                    {
                        Binding bind = (Binding)bb;
                        if (bindingPredicate(bind))
                        {
                            sources.Add(root);
                        }
                    }
                }
            }

            // Get all the children of the DependencyObject then recursive call itself
            int count = VisualTreeHelper.GetChildrenCount(root);
            if (count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    DependencyObject visual = VisualTreeHelper.GetChild(root, i);
                    sources.AddRange(GetBindingSourcesRecursive(visual, propertyName));
                }
            }

            return sources;
        }


        /// <summary>
        /// Renders element into a 96-DPI bitmap the size of its laid-out area. An element outside
        /// the visual tree has had no layout pass, so it is first measured against width and height
        /// (0 or less means unconstrained) and arranged at its desired size. For an element already
        /// in the tree, width and height are ignored and the current ActualWidth and ActualHeight
        /// are used.
        /// </summary>
        public static BitmapSource CreateBitmapFromFrameworkElement(FrameworkElement element, bool isInVisualTree, int width = 0, int height = 0)
        {
            if (!isInVisualTree)
            {
                element.Measure(new Size(width > 0 ? width : double.PositiveInfinity, height > 0 ? height : double.PositiveInfinity));
                element.Arrange(new Rect(new Point(0, 0), element.DesiredSize));
            }

            // Rounding up keeps fractional layout sizes from being cut off: an ActualWidth of
            // 120.3 gives 121 pixels.
            width = (int)Math.Ceiling(element.ActualWidth);
            height = (int)Math.Ceiling(element.ActualHeight);

            // RenderTargetBitmap rejects a zero size, so an element with no area still yields a
            // 1x1 bitmap.
            width = width == 0 ? 1 : width;
            height = height == 0 ? 1 : height;

            RenderTargetBitmap image = new RenderTargetBitmap(
                width, height, 96, 96, PixelFormats.Default);
            image.Render(element);

            return image;
        }
        
        public static void SetControlUniqueTag(DependencyObject obj, string value)
        {
            obj.SetValue(ControlUniqueTagProperty, value);
        }
        /// <summary>
        /// The getter is an extension so it can be called directly on any element of an ancestor
        /// chain.
        /// </summary>
        public static string GetControlUniqueTag(this DependencyObject obj)
        {
            return (string)obj.GetValue(ControlUniqueTagProperty);
        }

        #region DelayedWidth

        /// <summary>
        /// Setting or binding DelayedWidth never sets Width directly; the change callback animates
        /// Width from the old to the new attached value. Only FrameworkElement targets react.
        /// </summary>
        public static DependencyProperty DelayedWidthProperty =
            DependencyProperty.RegisterAttached("DelayedWidth",
            typeof(double), typeof(ControlExtension), new UIPropertyMetadata(0.0, OnDelayedWidthChanged));

        /// <summary>
        /// Helper for setting DelayedWidth property on an object.
        /// </summary>
        /// <param name="obj">Object to set value on.</param>
        /// <param name="value">DelayedWidth property value.</param>
        public static void SetDelayedWidth(DependencyObject obj, double value)
        {
            obj.SetValue(DelayedWidthProperty, value);
        }

        /// <summary>
        /// Helper for getting DelayedWidth property from an object.
        /// </summary>
        /// <param name="obj">Object to read value from.</param>
        /// <returns>Value of DelayedWidth property.</returns>
        public static double GetDelayedWidth(DependencyObject obj)
        {
            return (double)obj.GetValue(DelayedWidthProperty);
        }

        /// <summary>
        /// Responds to changes in the value of the DelayedWidth property.
        /// </summary>
        /// <param name="target">The object it is attached to.</param>
        /// <param name="e">Event info about the property that was changed, and its old and new values.</param>
        static private void OnDelayedWidthChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (target is FrameworkElement)
            {
                // The first change starts from the default 0.0, so setting DelayedWidth to 200
                // animates Width from 0 to 200.
                double oldValue = (double)(e.OldValue ?? 0.0);
                double newValue = (double)(e.NewValue ?? 0.0);
                AnimateDelayedProperty(target, FrameworkElement.WidthProperty, oldValue, newValue);
            }
        }

        #endregion

        #region DelayedProgress

        /// <summary>
        /// Animates ProgressBar.Value toward the long value set here; targets that aren't a
        /// ProgressBar ignore it.
        /// </summary>
        public static DependencyProperty DelayedProgressProperty =
            DependencyProperty.RegisterAttached("DelayedProgress",
            typeof(long), typeof(ControlExtension), new UIPropertyMetadata(0L, OnDelayedProgressChanged));

        /// <summary>
        /// Helper for setting DelayedProgress property on an object.
        /// </summary>
        /// <param name="obj">Object to set value on.</param>
        /// <param name="value">DelayedProgress property value.</param>
        public static void SetDelayedProgress(DependencyObject obj, long value)
        {
            obj.SetValue(DelayedProgressProperty, value);
        }

        /// <summary>
        /// Helper for getting DelayedProgress property from an object.
        /// </summary>
        /// <param name="obj">Object to read value from.</param>
        /// <returns>Value of DelayedProgress property.</returns>
        public static long GetDelayedProgress(DependencyObject obj)
        {
            return (long)obj.GetValue(DelayedProgressProperty);
        }

        /// <summary>
        /// Responds to changes in the value of the DelayedProgress property.
        /// </summary>
        /// <param name="target">The object it is attached to.</param>
        /// <param name="e">Event info about the property that was changed, and its old and new values.</param>
        static private void OnDelayedProgressChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            if (target is ProgressBar)
            {
                long oldValue = (long)(e.OldValue ?? 0L);
                long newValue = (long)(e.NewValue ?? 0L);
                // The long values widen implicitly to double for the animation. Example: a change
                // from 0 to 75 moves Value from 0 to 75 over 300 ms.
                AnimateDelayedProperty(target, ProgressBar.ValueProperty, oldValue, newValue);
            }
        }

        #endregion

        /// <summary>
        /// Animation length in milliseconds for both delayed properties.
        /// </summary>
        const int DEFAULT_ANIMATION_DURATION = 300;

        /// <summary>
        /// Helper function to animate a property
        /// </summary>
        /// <param name="element">Element whose property is to be animated</param>
        /// <param name="property">Property to be animated</param>
        /// <param name="oldValue">Original value of the property</param>
        /// <param name="newValue">Non-animated value that the property would normally be set to</param>
        private static void AnimateDelayedProperty(DependencyObject element, DependencyProperty property, double oldValue, double newValue)
        {
            DoubleAnimation animation = new DoubleAnimation();
            Storyboard sb = new Storyboard();
            // From is the previous attached value, not what is currently shown. If a 0 to 200
            // animation is at 100 when the value changes to 50, the property jumps to 200 and then
            // animates down to 50.
            animation.From = oldValue;
            animation.To = newValue;
            animation.Duration = new Duration(new TimeSpan(0, 0, 0, 0, DEFAULT_ANIMATION_DURATION));
            animation.EasingFunction = new SineEase();
            sb.Children.Add(animation);
            Storyboard.SetTarget(animation, element);
            Storyboard.SetTargetProperty(animation, new PropertyPath(property));
            // With the default FillBehavior the storyboard holds newValue after it ends, so the
            // animated value takes precedence over later local values of Width or Value; the next
            // Begin on the same property replaces it.
            sb.Begin();
        }

        #region CanExecute
        /// <summary>
        /// Attaching a command makes the element's IsEnabled follow command.CanExecute(null); this
        /// property never executes the command.
        /// </summary>
        public static readonly DependencyProperty CanExecuteCommandProperty
            = DependencyProperty.RegisterAttached
            ("CanExecuteCommand", typeof(ICommand),
            typeof(ControlExtension),
            new FrameworkPropertyMetadata((ICommand)null, new PropertyChangedCallback(CanExecuteCommandChanged)));

        /// <summary>
        /// Holds one EventHandler per element; it is cleared before a new one is stored, so an
        /// element listens to at most one command at a time.
        /// </summary>
        private static readonly DependencyProperty CanExecuteHandlerProperty
            = DependencyProperty.RegisterAttached
            ("CanExecuteHandler", typeof(EventHandler),
            typeof(ControlExtension),
            new PropertyMetadata(null));

        private static void CanExecuteCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A UIElement that isn't a FrameworkElement accepts the value, but nothing is wired to
            // it.
            if (d is FrameworkElement)
            {
                FrameworkElement control = d as FrameworkElement;
                // The handler added earlier is kept on the control so it can be removed here.
                if (e.OldValue != null)
                    (e.OldValue as ICommand).CanExecuteChanged -= control.GetValue(CanExecuteHandlerProperty) as EventHandler;
                control.ClearValue(CanExecuteHandlerProperty);

                // Setting the command to null leaves IsEnabled at its last value.
                if (e.NewValue != null) 
                {
                    ICommand command = e.NewValue as ICommand;
                    // The lambda passes the command itself as sender and captures the element, so
                    // one command shared by many elements updates each of them.
                    EventHandler handler = new EventHandler((x, y) => ControlExtension_CanExecuteChanged(command, y, control));
                    control.SetValue(CanExecuteHandlerProperty, handler);
                    command.CanExecuteChanged += handler;
                    // IsEnabled is set now because CanExecuteChanged only reports later changes.
                    control.IsEnabled = (e.NewValue as ICommand).CanExecute(null);
                }
            }
        }

        private static void ControlExtension_CanExecuteChanged(object sender, EventArgs e, FrameworkElement control)
        {
            if (sender != null)
                control.IsEnabled = (sender as ICommand).CanExecute(null);
        }

        public static ICommand GetCanExecuteCommand(UIElement element)
        {
            return (ICommand)element.GetValue(CanExecuteCommandProperty);
        }


        public static void SetCanExecuteCommand(UIElement element, ICommand command)
        {
            element.SetValue(CanExecuteCommandProperty, command);
        }

        #endregion
    }
}
