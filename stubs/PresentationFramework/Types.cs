// Stand-in for the WPF PresentationFramework types (class, interface, enum, struct and delegate names, with the WPF base classes)
// that the program's own classes derive from, implement, or hold in fields and signatures, for test runs under Mono
// only: with them the program's assembly loads and lists all its types (Assembly.GetTypes, which Settings.CreateInstance
// and the other scans of the program use). They hold no members (no screen is shown under Mono) but the alignments and
// Thickness that the PDF page layouts read and build outside any screen (OBVATO.ValriRio.Pdf). Written from the
// names the program's assembly refers to, with the kinds and bases of the framework's reference assemblies.
using System;
using System.Reflection;

namespace Microsoft.Win32
{
    public abstract class CommonDialog { }
    public abstract class FileDialog : global::Microsoft.Win32.CommonDialog { }
    public class OpenFileDialog : global::Microsoft.Win32.FileDialog { }
}

namespace System.ComponentModel
{
    public static class DesignerProperties { }
}

namespace System.Windows
{
    public class DataTemplate : global::System.Windows.FrameworkTemplate { }
    public class DataTrigger : global::System.Windows.TriggerBase { }
    public class EventSetter : global::System.Windows.SetterBase { }
    public class FrameworkContentElement : global::System.Windows.ContentElement { }
    public class FrameworkElement : global::System.Windows.UIElement { }
    public class FrameworkElementFactory { }
    public class FrameworkPropertyMetadata : global::System.Windows.UIPropertyMetadata { }
    [Flags] public enum FrameworkPropertyMetadataOptions : int { }
    public abstract class FrameworkTemplate : global::System.Windows.DependencyObject { }
    public struct GridLength { }
    public enum GridUnitType : int { }
    /// <summary>
    /// HorizontalAlignment has no named members in this stub, unlike WPF, where Left, Center, Right
    /// and Stretch are 0 to 3, so code here can reach its values only by casting numbers.
    /// </summary>
    public enum HorizontalAlignment : int { }
    public class LengthConverter : global::System.ComponentModel.TypeConverter { }
    public class MessageBox { }
    public enum MessageBoxButton : int { }
    public enum MessageBoxImage : int { }
    public enum MessageBoxResult : int { }
    public class PropertyPath { }
    public enum ResizeMode : int { }
    /// <summary>
    /// Unlike WPF's ResourceDictionary, which implements IDictionary and can be indexed by key,
    /// this one is no collection at all.
    /// </summary>
    public class ResourceDictionary { }
    public class RoutedPropertyChangedEventArgs<T0> : global::System.Windows.RoutedEventArgs { }
    /// <summary>
    /// The delegates in this stub take no arguments and return nothing, unlike WPF's handlers,
    /// which take the sender and the matching event arguments, so a handler method with the WPF
    /// signature cannot be bound to them.
    /// </summary>
    public delegate void RoutedPropertyChangedEventHandler<T0>();
    public class Setter : global::System.Windows.SetterBase { }
    public abstract class SetterBase { }
    /// <summary>
    /// SetterBaseCollection, TriggerCollection, WindowCollection and the row, column and element
    /// collections here implement no collection interface, unlike WPF's, so they cannot be
    /// enumerated, counted or added to.
    /// </summary>
    public class SetterBaseCollection { }
    public class SizeChangedEventArgs : global::System.Windows.RoutedEventArgs { }
    public delegate void SizeChangedEventHandler();
    public class Style : global::System.Windows.DependencyObject { }
    public static class SystemColors { }
    public static class SystemCommands { }
    public static class SystemParameters { }
    public class TemplateBindingExtension { }
    public class TemplatePartAttribute : global::System.Attribute { }
    /// <summary>
    /// Only the four-side constructor is given; WPF's Thickness also has a uniform-length
    /// constructor and the == and != operators, which are missing here, so two values can be
    /// compared only through Equals.
    /// </summary>
    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }
    public abstract class TriggerBase : global::System.Windows.DependencyObject { }
    public class TriggerCollection { }
    public enum VerticalAlignment : int { Top = 0, Center = 1, Bottom = 2, Stretch = 3 }
    public class Window : global::System.Windows.Controls.ContentControl { }
    public class WindowCollection { }
    public enum WindowStartupLocation : int { }
    public enum WindowState : int { }
    public enum WindowStyle : int { }
}

namespace System.Windows.Controls
{
    /// <summary>
    /// Unlike WPF, where BooleanToVisibilityConverter implements IValueConverter, this one
    /// implements no interface, so it cannot be used where a value converter is expected.
    /// </summary>
    public class BooleanToVisibilityConverter { }
    public class Border : global::System.Windows.Controls.Decorator { }
    public class Button : global::System.Windows.Controls.Primitives.ButtonBase { }
    public class Calendar : global::System.Windows.Controls.Control { }
    public class Canvas : global::System.Windows.Controls.Panel { }
    public class CheckBox : global::System.Windows.Controls.Primitives.ToggleButton { }
    public class ColumnDefinition : global::System.Windows.Controls.DefinitionBase { }
    public class ColumnDefinitionCollection { }
    public class ComboBox : global::System.Windows.Controls.Primitives.Selector { }
    public class ComboBoxItem : global::System.Windows.Controls.ListBoxItem { }
    public class ContentControl : global::System.Windows.Controls.Control { }
    public class ContentPresenter : global::System.Windows.FrameworkElement { }
    public class ContextMenu : global::System.Windows.Controls.Primitives.MenuBase { }
    public class Control : global::System.Windows.FrameworkElement { }
    public class ControlTemplate : global::System.Windows.FrameworkTemplate { }
    public class DataGrid : global::System.Windows.Controls.Primitives.MultiSelector { }
    public class DataGridBeginningEditEventArgs : global::System.EventArgs { }
    public abstract class DataGridBoundColumn : global::System.Windows.Controls.DataGridColumn { }
    public class DataGridCell : global::System.Windows.Controls.ContentControl { }
    public class DataGridCellEditEndingEventArgs : global::System.EventArgs { }
    public struct DataGridCellInfo { }
    public class DataGridCheckBoxColumn : global::System.Windows.Controls.DataGridBoundColumn { }
    public abstract class DataGridColumn : global::System.Windows.DependencyObject { }
    public class DataGridColumnEventArgs : global::System.EventArgs { }
    public enum DataGridEditingUnit : int { }
    [Flags] public enum DataGridHeadersVisibility : int { }
    public struct DataGridLength { }
    public enum DataGridLengthUnitType : int { }
    public class DataGridPreparingCellForEditEventArgs : global::System.EventArgs { }
    public class DataGridRow : global::System.Windows.Controls.Control { }
    public enum DataGridSelectionMode : int { }
    public class DataGridSortingEventArgs : global::System.Windows.Controls.DataGridColumnEventArgs { }
    public delegate void DataGridSortingEventHandler();
    public class DataGridTemplateColumn : global::System.Windows.Controls.DataGridColumn { }
    public class DataTemplateSelector { }
    public class Decorator : global::System.Windows.FrameworkElement { }
    public abstract class DefinitionBase : global::System.Windows.FrameworkContentElement { }
    public enum Dock : int { }
    public class DockPanel : global::System.Windows.Controls.Panel { }
    public enum ExpandDirection : int { }
    public class Expander : global::System.Windows.Controls.HeaderedContentControl { }
    public class Grid : global::System.Windows.Controls.Panel { }
    public class GroupItem : global::System.Windows.Controls.ContentControl { }
    public class GroupStyle { }
    public class HeaderedContentControl : global::System.Windows.Controls.ContentControl { }
    public class HeaderedItemsControl : global::System.Windows.Controls.ItemsControl { }
    public class Image : global::System.Windows.FrameworkElement { }
    public class ItemCollection : global::System.Windows.Data.CollectionView { internal ItemCollection() : base(new object[0]) { } }
    public class ItemContainerGenerator { }
    public class ItemsControl : global::System.Windows.Controls.Control { }
    public class ItemsPanelTemplate : global::System.Windows.FrameworkTemplate { }
    public class ItemsPresenter : global::System.Windows.FrameworkElement { }
    public class ListBox : global::System.Windows.Controls.Primitives.Selector { }
    public class ListBoxItem : global::System.Windows.Controls.ContentControl { }
    public class MenuItem : global::System.Windows.Controls.HeaderedItemsControl { }
    public enum Orientation : int { }
    public abstract class Panel : global::System.Windows.FrameworkElement { }
    public class PasswordBox : global::System.Windows.Controls.Control { }
    public class ProgressBar : global::System.Windows.Controls.Primitives.RangeBase { }
    public class RichTextBox : global::System.Windows.Controls.Primitives.TextBoxBase { }
    public class RowDefinition : global::System.Windows.Controls.DefinitionBase { }
    public class RowDefinitionCollection { }
    public enum ScrollBarVisibility : int { }
    public class ScrollChangedEventArgs : global::System.Windows.RoutedEventArgs { }
    public delegate void ScrollChangedEventHandler();
    public class ScrollViewer : global::System.Windows.Controls.ContentControl { }
    public class SelectedCellsChangedEventArgs : global::System.EventArgs { }
    public delegate void SelectedCellsChangedEventHandler();
    public class SelectionChangedEventArgs : global::System.Windows.RoutedEventArgs { }
    public delegate void SelectionChangedEventHandler();
    public class Separator : global::System.Windows.Controls.Control { }
    public class StackPanel : global::System.Windows.Controls.Panel { }
    public class TextBlock : global::System.Windows.FrameworkElement { }
    public class TextBox : global::System.Windows.Controls.Primitives.TextBoxBase { }
    public class TextChangedEventArgs : global::System.Windows.RoutedEventArgs { }
    public delegate void TextChangedEventHandler();
    public class ToolBar : global::System.Windows.Controls.HeaderedItemsControl { }
    public static class ToolTipService { }
    public class TreeView : global::System.Windows.Controls.ItemsControl { }
    public class TreeViewItem : global::System.Windows.Controls.HeaderedItemsControl { }
    public class UIElementCollection { }
    public enum VirtualizationMode : int { }
    public abstract class VirtualizingPanel : global::System.Windows.Controls.Panel { }
    public class WebBrowser : global::System.Windows.Interop.ActiveXHost { }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : global::System.Windows.Controls.ContentControl { }
    public class CalendarDayButton : global::System.Windows.Controls.Button { }
    public class CalendarItem : global::System.Windows.Controls.Control { }
    public struct CustomPopupPlacement { }
    /// <summary>
    /// In WPF this callback takes the popup size, the target size and an offset and returns an
    /// array of CustomPopupPlacement; here it takes nothing and returns nothing.
    /// </summary>
    public delegate void CustomPopupPlacementCallback();
    public class DataGridCellsPresenter : global::System.Windows.Controls.ItemsControl { }
    public enum GeneratorDirection : int { }
    public struct GeneratorPosition { }
    public interface IContainItemStorage { }
    public interface IItemContainerGenerator { }
    public class ItemsChangedEventArgs : global::System.EventArgs { }
    public abstract class MenuBase : global::System.Windows.Controls.ItemsControl { }
    public abstract class MultiSelector : global::System.Windows.Controls.Primitives.Selector { }
    public enum PlacementMode : int { }
    public class Popup : global::System.Windows.FrameworkElement { }
    public enum PopupPrimaryAxis : int { }
    public abstract class RangeBase : global::System.Windows.Controls.Control { }
    public abstract class Selector : global::System.Windows.Controls.ItemsControl { }
    public abstract class TextBoxBase : global::System.Windows.Controls.Control { }
    public class ToggleButton : global::System.Windows.Controls.Primitives.ButtonBase { }
}

namespace System.Windows.Data
{
    public class Binding : global::System.Windows.Data.BindingBase { }
    public abstract class BindingBase { }
    public abstract class BindingExpressionBase { }
    public enum BindingMode : int { }
    public abstract class CollectionViewGroup { }
    public interface IMultiValueConverter { }
    public interface IValueConverter { }
    public class MultiBinding : global::System.Windows.Data.BindingBase { }
    public class PriorityBinding : global::System.Windows.Data.BindingBase { }
    public class PropertyGroupDescription { }
    public class RelativeSource { }
    public enum RelativeSourceMode : int { }
    public enum UpdateSourceTrigger : int { }
}

namespace System.Windows.Documents
{
    public abstract class Adorner : global::System.Windows.FrameworkElement { }
    public class AdornerLayer : global::System.Windows.FrameworkElement { }
    public abstract class Block : global::System.Windows.Documents.TextElement { }
    public class BlockCollection { }
    public class Bold : global::System.Windows.Documents.Span { }
    public class FlowDocument : global::System.Windows.FrameworkContentElement { }
    public abstract class Inline : global::System.Windows.Documents.TextElement { }
    public class InlineCollection { }
    public class Italic : global::System.Windows.Documents.Span { }
    public class LineBreak : global::System.Windows.Documents.Inline { }
    public enum LogicalDirection : int { }
    public class Paragraph : global::System.Windows.Documents.Block { }
    public class Run : global::System.Windows.Documents.Inline { }
    public class Span : global::System.Windows.Documents.Inline { }
    public abstract class TextElement : global::System.Windows.FrameworkContentElement { }
    /// <summary>
    /// WPF's TextElementCollection implements IList and ICollection of its element type,
    /// constrained to TextElement, and BlockCollection and InlineCollection derive from it; in this
    /// stub it has no constraint, no interfaces and no subclasses.
    /// </summary>
    public class TextElementCollection<T0> { }
    public class TextPointer : global::System.Windows.Documents.ContentPosition { }
    public class TextRange { }
    public class TextSelection : global::System.Windows.Documents.TextRange { }
    public class Underline : global::System.Windows.Documents.Span { }
}

namespace System.Windows.Interop
{
    public class ActiveXHost : global::System.Windows.Interop.HwndHost { }
    public abstract class HwndHost : global::System.Windows.FrameworkElement { }
    public class WindowInteropHelper { }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector { }
    public class XamlReader { }
    public static class XamlWriter { }
}

namespace System.Windows.Markup.Primitives
{
    public class MarkupWriter { }
}

namespace System.Windows.Media.Animation
{
    public class Storyboard : global::System.Windows.Media.Animation.ParallelTimeline { }
}

namespace System.Windows.Shapes
{
    public class Rectangle : global::System.Windows.Shapes.Shape { }
    public abstract class Shape : global::System.Windows.FrameworkElement { }
}

