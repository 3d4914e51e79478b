// Stand-in for the WPF PresentationCore types (class, interface, enum, struct and delegate names, with the WPF base classes)
// that the program's own classes derive from, implement, or hold in fields and signatures, for test runs under Mono
// only: with them the program's assembly loads and lists all its types (Assembly.GetTypes, which Settings.CreateInstance
// and the other scans of the program use). They hold no members (no screen is shown under Mono) but TextAlignment's
// values, which the PDF page layouts read outside any screen (OBVATO.ValriRio.Pdf). Written from the
// names the program's assembly refers to, with the kinds and bases of the framework's reference assemblies.
using System;
using System.Reflection;

[assembly: AssemblyVersion("4.0.0.0")]

namespace System.Windows
{
    public class ContentElement : global::System.Windows.DependencyObject { }
    public class DataFormat { }
    public static class DataFormats { }
    public class DataObject { }
    public abstract class DataObjectEventArgs : global::System.Windows.RoutedEventArgs { }
    public class DataObjectPastingEventArgs : global::System.Windows.DataObjectEventArgs { }
    /// <summary>
    /// This delegate takes no parameters, unlike WPF's DataObjectPastingEventHandler(object sender,
    /// DataObjectPastingEventArgs e). The same holds for every delegate in this file, so a method
    /// with WPF's handler signature cannot be bound to any of them.
    /// </summary>
    public delegate void DataObjectPastingEventHandler();
    public static class DragDrop { }
    [Flags] public enum DragDropEffects : int { }
    public class DragEventArgs : global::System.Windows.RoutedEventArgs { }
    public delegate void DragEventHandler();
    public struct Duration { }
    public static class EventManager { }
    public enum FlowDirection : int { }
    public struct FontStretch { }
    public struct FontStyle { }
    public struct FontWeight { }
    public static class FontWeights { }
    public interface IDataObject { }
    public interface IInputElement { }
    /// <summary>
    /// PresentationSource derives from DependencyObject here but from DispatcherObject in WPF.
    /// DrawingContext and Clock below differ from WPF in the same way.
    /// </summary>
    public abstract class PresentationSource : global::System.Windows.DependencyObject { }
    public class RoutedEvent { }
    public class RoutedEventArgs : global::System.EventArgs { }
    public delegate void RoutedEventHandler();
    public enum RoutingStrategy : int { }
    public enum SizeToContent : int { }
    public enum TextAlignment : int { Left = 0, Right = 1, Center = 2, Justify = 3 }
    public enum TextTrimming : int { }
    public enum TextWrapping : int { }
    /// <summary>
    /// UIElement derives only from Visual here, while WPF's UIElement also implements IInputElement
    /// and IAnimatable, so an instance cannot be passed where an IInputElement is expected.
    /// </summary>
    public class UIElement : global::System.Windows.Media.Visual { }
    public class UIPropertyMetadata : global::System.Windows.PropertyMetadata { }
    public enum Visibility : byte { }
}

namespace System.Windows.Documents
{
    public abstract class ContentPosition { }
}

namespace System.Windows.Input
{
    public static class ApplicationCommands { }
    public class CanExecuteRoutedEventArgs : global::System.Windows.RoutedEventArgs { }
    public delegate void CanExecuteRoutedEventHandler();
    public class CommandBinding { }
    public class CommandBindingCollection { }
    public class CommandManager { }
    public class ExecutedRoutedEventArgs : global::System.Windows.RoutedEventArgs { }
    public delegate void ExecutedRoutedEventHandler();
    public static class FocusManager { }
    public class InputBinding : global::System.Windows.DependencyObject { }
    public class InputBindingCollection { }
    public class InputEventArgs : global::System.Windows.RoutedEventArgs { }
    public class KeyBinding : global::System.Windows.Input.InputBinding { }
    public static class Keyboard { }
    public class KeyboardEventArgs : global::System.Windows.Input.InputEventArgs { }
    public class KeyboardFocusChangedEventArgs : global::System.Windows.Input.KeyboardEventArgs { }
    public delegate void KeyboardFocusChangedEventHandler();
    public class KeyEventArgs : global::System.Windows.Input.KeyboardEventArgs { }
    public delegate void KeyEventHandler();
    public static class Mouse { }
    public class MouseButtonEventArgs : global::System.Windows.Input.MouseEventArgs { }
    public delegate void MouseButtonEventHandler();
    public enum MouseButtonState : int { }
    public class MouseEventArgs : global::System.Windows.Input.InputEventArgs { }
    public delegate void MouseEventHandler();
    public class MouseWheelEventArgs : global::System.Windows.Input.MouseEventArgs { }
    public delegate void MouseWheelEventHandler();
    public class RoutedCommand { }
    public class RoutedUICommand : global::System.Windows.Input.RoutedCommand { }
    public class TextCompositionEventArgs : global::System.Windows.Input.InputEventArgs { }
    public delegate void TextCompositionEventHandler();
}

namespace System.Windows.Interop
{
    public class HwndSource : global::System.Windows.PresentationSource { }
}

namespace System.Windows.Media
{
    public enum AlignmentX : int { }
    public enum AlignmentY : int { }
    public abstract class Brush : global::System.Windows.Media.Animation.Animatable { }
    public class BrushConverter : global::System.ComponentModel.TypeConverter { }
    public class Brushes { }
    public struct Color { }
    public class Colors { }
    public abstract class DrawingContext : global::System.Windows.DependencyObject { }
    public class FontFamily { }
    public class FormattedText { }
    public abstract class GeneralTransform : global::System.Windows.Media.Animation.Animatable { }
    public abstract class Geometry : global::System.Windows.Media.Animation.Animatable { }
    public abstract class ImageSource : global::System.Windows.Media.Animation.Animatable { }
    public class Pen : global::System.Windows.Media.Animation.Animatable { }
    public struct PixelFormat { }
    public static class PixelFormats { }
    public class RectangleGeometry : global::System.Windows.Media.Geometry { }
    public class ScaleTransform : global::System.Windows.Media.Transform { }
    public class SolidColorBrush : global::System.Windows.Media.Brush { }
    public enum Stretch : int { }
    public abstract class TileBrush : global::System.Windows.Media.Brush { }
    public enum TileMode : int { }
    public abstract class Transform : global::System.Windows.Media.GeneralTransform { }
    public class Typeface { }
    public abstract class Visual : global::System.Windows.DependencyObject { }
    public class VisualBrush : global::System.Windows.Media.TileBrush { }
    public class VisualCollection { }
    public static class VisualTreeHelper { }
}

namespace System.Windows.Media.Animation
{
    /// <summary>
    /// Animatable derives straight from DependencyObject here and skips WPF's Freezable, so the
    /// brushes, pens, geometries and timelines built on it lack Freeze and Clone; InputBinding and
    /// EasingFunctionBase skip Freezable in the same way.
    /// </summary>
    public abstract class Animatable : global::System.Windows.DependencyObject { }
    public class AnimationClock : global::System.Windows.Media.Animation.Clock { }
    public abstract class AnimationTimeline : global::System.Windows.Media.Animation.Timeline { }
    public class Clock : global::System.Windows.DependencyObject { }
    public class DoubleAnimation : global::System.Windows.Media.Animation.DoubleAnimationBase { }
    public abstract class DoubleAnimationBase : global::System.Windows.Media.Animation.AnimationTimeline { }
    public abstract class EasingFunctionBase : global::System.Windows.DependencyObject { }
    public interface IEasingFunction { }
    public class ParallelTimeline : global::System.Windows.Media.Animation.TimelineGroup { }
    public class SineEase : global::System.Windows.Media.Animation.EasingFunctionBase { }
    public abstract class Timeline : global::System.Windows.Media.Animation.Animatable { }
    public class TimelineCollection : global::System.Windows.Media.Animation.Animatable { }
    public abstract class TimelineGroup : global::System.Windows.Media.Animation.Timeline { }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : global::System.Windows.Media.ImageSource { }
    public class RenderTargetBitmap : global::System.Windows.Media.Imaging.BitmapSource { }
}

namespace System.Windows.Media.Media3D
{
    public abstract class Visual3D : global::System.Windows.DependencyObject { }
}

