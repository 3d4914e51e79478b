/*
 * Provides WPF behaviors and controls: one runs a command when its element becomes hidden, one
 * selects all text when a text field gets focus, a drag source and two drop targets move items
 * between collections, an adorner lays a gray overlay over an element, and a combo box lists enum
 * values. The drag source and the drop targets share a DataObject entry under the same format
 * string as TYPE_NAME. The drag behavior stores the element's IJCDragable DataContext there and
 * gives it the source ItemsSource, and a drop behavior later calls that object's Remove before
 * adding it to its own target. Each drop behavior creates one JCDragGuideAdorner on first use and
 * reuses it in DragEnter, DragLeave and Drop. The combo box rebuilds its items when the enum type,
 * bounds or order change, and wraps enum items so the selected value stays the raw enum while the
 * display text comes from a converter.
 */
using OBVATO.Utilities.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Runs Command with a null parameter each time the element turns from visible to hidden, and
    /// only when CanExecute(null) returns true; becoming visible does nothing.
    /// </summary>
    public class JCCommandOnHideBehavior : Behavior<FrameworkElement>
    {
        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.IsVisibleChanged += AssociatedObject_IsVisibleChanged;
        }
        private void AssociatedObject_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // IsVisible also turns false when an ancestor is hidden or the element leaves the
            // visual tree, so any of these runs the command.
            if (AssociatedObject.IsVisible == false)
            {
                if (Command != null)
                {
                    if (Command.CanExecute(null))
                    {
                        Command.Execute(null);
                    }
                }
            }
        }
        /// <summary>
        /// The default is null, so no command runs until one is bound or set.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(JCCommandOnHideBehavior), new UIPropertyMetadata(null));
    }
    /// <summary>
    /// Selects the whole content of a TextBox, PasswordBox or JCDateControl when it takes keyboard
    /// focus or is double-clicked, and makes the first click into an unfocused box only focus it.
    /// </summary>
    public class JCSelectAllTextOnFocusBehavior : Behavior<Control>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // A read-only TextBox gets no handlers at all; IsReadOnly is read once here, so
            // changing it after attaching has no effect.
            if (AssociatedObject is TextBox)
            {
                if ((AssociatedObject as TextBox).IsReadOnly == true)
                {
                    return;
                }
            }
            AssociatedObject.PreviewMouseLeftButtonDown += AssociatedObject_MouseLeftButtonDown;
            AssociatedObject.GotKeyboardFocus += SelectAllText;
            AssociatedObject.MouseDoubleClick += SelectAllText;
        }

        /// <summary>
        /// Works on e.OriginalSource rather than the associated control, so a box nested inside the
        /// control the behavior is attached to is selected as well.
        /// </summary>
        private void SelectAllText(object sender, RoutedEventArgs e)
        {
            var textbox = e.OriginalSource as TextBox;
            var passwordBox = e.OriginalSource as PasswordBox;
            JCDateControl dateTimeControl = e.OriginalSource as JCDateControl;

            if (textbox != null)
            {
                textbox.SelectAll();
            }
            else if (passwordBox != null)
            {
                passwordBox.SelectAll();
            }
            else if(dateTimeControl != null)
            {
                // The date control work is queued on the dispatcher rather than run inline, so it
                // happens after the current focus or click event finishes; FocusTextbox runs
                // before SelectAll.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    dateTimeControl.FocusTextbox();
                    dateTimeControl.SelectAll();
                }));
            }
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Walks up the visual tree from the clicked element to the first TextBox or
            // PasswordBox; if the click source is not a UIElement or there is no such ancestor,
            // the loop ends at null and the click is left alone.
            DependencyObject dependencyObject = e.OriginalSource as UIElement;
            while ((dependencyObject != null) && !(dependencyObject is TextBox) && !(dependencyObject is PasswordBox))
            {
                dependencyObject = System.Windows.Media.VisualTreeHelper.GetParent(dependencyObject);
            }
            if (dependencyObject != null)
            {
                var TextBoxBase = (Control)dependencyObject;
                if (!TextBoxBase.IsKeyboardFocusWithin)
                {
                    // If the text box is not yet focused, give it the focus and
                    // stop further processing of this click event.
                    TextBoxBase.Focus();
                    // Without this the click would go on to the box, whose own click handling
                    // places the caret and would undo the selection just made in SelectAllText.
                    e.Handled = true;
                }
            }
        }
    }
    /// <summary>
    /// Drop target for an ItemsControl whose ItemsSource is an
    /// ObservableCollection&lt;IJCExecutableItem&gt;: a dropped item is taken from where it came
    /// from and appended to that collection.
    /// </summary>
    public class JCItemsControlDropBehavior : Behavior<ItemsControl>
    {
        /// <summary>
        /// Orientation passed to the guide adorner when it is created (default Vertical); the
        /// adorner is created once, so a later change is not applied to it.
        /// </summary>
        public static readonly DependencyProperty AdornerOrientationProperty =
            DependencyProperty.Register("AdornerOrientation", typeof(Orientation), typeof(JCItemsControlDropBehavior), new UIPropertyMetadata(Orientation.Vertical));

        /// <summary>
        /// The dragged object must be assignable to this type for Drop to move it; while it is
        /// null, DragOver reports None and Drop moves nothing.
        /// </summary>
        public static readonly DependencyProperty DataTypeProperty =
            DependencyProperty.Register("DataType", typeof(Type), typeof(JCItemsControlDropBehavior), new UIPropertyMetadata(null));

        public Orientation AdornerOrientation
        {
            get { return (Orientation)GetValue(AdornerOrientationProperty); }
            set { SetValue(AdornerOrientationProperty, value); }
        }

        public Type DataType
        {
            get { return (Type)GetValue(DataTypeProperty); }
            set { SetValue(DataTypeProperty, value); }
        }

        /// <summary>
        /// Created by whichever drag handler runs first and reused after that; its DataContext is
        /// this behavior.
        /// </summary>
        private JCDragGuideAdorner dragGuide;
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.AllowDrop = true;

            AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            AssociatedObject.DragOver += AssociatedObject_DragOver;
            AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            AssociatedObject.Drop += AssociatedObject_Drop;
        }

        /// <summary>
        /// Moves the item only if DataType is set, the data holds the item format, ItemsSource is
        /// an ObservableCollection&lt;IJCExecutableItem&gt;, the dragged object's type fits
        /// DataType and that object is not the destination list itself. The dragged object's Remove
        /// is called with the object itself, then the object is appended to destList. Afterwards
        /// the guide adorner is removed and the event is marked handled.
        /// </summary>
        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            if (DataType != null && e.Data.GetDataPresent("IxdeVexCommandItem"))
            {
                var destList = AssociatedObject.ItemsSource as System.Collections.ObjectModel.ObservableCollection<IJCExecutableItem>;
                if (destList != null)
                {
                    var parent = e.Data.GetData("IxdeVexCommandItem") as IJCDragable;
                    if (DataType.IsAssignableFrom(parent.GetType()))
                    {
                        if (parent != destList)
                        {
                            parent.Remove(e.Data.GetData("IxdeVexCommandItem"));
                            destList.Add(e.Data.GetData("IxdeVexCommandItem") as IJCExecutableItem);
                        }
                    }
                }
            }

            // The adorner is also created here so Remove always has an instance to work with, even
            // if no DragEnter came first.
            if (dragGuide == null)
            {
                dragGuide = new JCDragGuideAdorner(AssociatedObject, AdornerOrientation);
                dragGuide.DataContext = this;
            }
            var adornerLaye = System.Windows.Documents.AdornerLayer.GetAdornerLayer(AssociatedObject);
            adornerLaye.Remove(dragGuide);

            e.Handled = true;
        }

        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            if (dragGuide == null)
            {
                dragGuide = new JCDragGuideAdorner(AssociatedObject, AdornerOrientation);
                dragGuide.DataContext = this;
            }
            var adornerLaye = System.Windows.Documents.AdornerLayer.GetAdornerLayer(AssociatedObject);
            adornerLaye.Remove(dragGuide);

            e.Handled = true;
        }

        /// <summary>
        /// Shows a Move effect for any drag that carries the item format once DataType is set;
        /// whether the dragged type fits DataType is checked only in Drop.
        /// </summary>
        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;

            if (DataType != null && e.Data.GetDataPresent("IxdeVexCommandItem"))
            {
                e.Effects = DragDropEffects.Move;
            }

            e.Handled = true;
        }

        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            if (dragGuide == null)
            {
                dragGuide = new JCDragGuideAdorner(AssociatedObject, AdornerOrientation);
                dragGuide.DataContext = this;
            }

            // The caret is placed from the pointer position, relative to the ItemsControl, at the
            // moment the drag enters.
            dragGuide.SetCaretPositionAndSize(e.GetPosition(this.AssociatedObject), this.AssociatedObject);
            var adornerLaye = System.Windows.Documents.AdornerLayer.GetAdornerLayer(AssociatedObject);
            adornerLaye.Add(dragGuide);

            e.Handled = true;
        }
    }
    /// <summary>
    /// Drop target for an element whose DataContext is an IJCDropable; the guide adorner is drawn
    /// on the separate ItemsControl, and the dropped item is handed to IJCDropable.Drop.
    /// </summary>
    public class JCFrameworkElementDropBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Must be set: DragEnter reads its ItemsSource, and every handler puts the adorner on this
        /// control's adorner layer.
        /// </summary>
        public static readonly DependencyProperty ItemsControlProperty =
            DependencyProperty.Register("ItemsControl", typeof(ItemsControl), typeof(JCFrameworkElementDropBehavior), new UIPropertyMetadata(null));

        public static readonly DependencyProperty AdornerOrientationProperty =
            DependencyProperty.Register("AdornerOrientation", typeof(Orientation), typeof(JCFrameworkElementDropBehavior), new UIPropertyMetadata(Orientation.Vertical));

        public static readonly DependencyProperty DataTypeProperty =
            DependencyProperty.Register("DataType", typeof(Type), typeof(JCFrameworkElementDropBehavior), new UIPropertyMetadata(null));

        public ItemsControl ItemsControl
        {
            get { return (ItemsControl)GetValue(ItemsControlProperty); }
            set { SetValue(ItemsControlProperty, value); }
        }

        public Orientation AdornerOrientation
        {
            get { return (Orientation)GetValue(AdornerOrientationProperty); }
            set { SetValue(AdornerOrientationProperty, value); }
        }

        public Type DataType
        {
            get { return (Type)GetValue(DataTypeProperty); }
            set { SetValue(DataTypeProperty, value); }
        }

        private JCDragGuideAdorner dragGuide;
        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.AllowDrop = true;

            AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            AssociatedObject.DragOver += AssociatedObject_DragOver;
            AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            AssociatedObject.Drop += AssociatedObject_Drop;
        }

        /// <summary>
        /// Uses the same checks as the ItemsControl version, but the destination is the element's
        /// IJCDropable DataContext, which gets the item through Drop after the dragged object's
        /// Remove has been called.
        /// </summary>
        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            if (DataType != null && e.Data.GetDataPresent("IxdeVexCommandItem"))
            {
                var dropable = AssociatedObject.DataContext as IJCDropable;
                if (dropable != null)
                {
                    var parent = e.Data.GetData("IxdeVexCommandItem") as IJCDragable;
                    if (DataType.IsAssignableFrom(parent.GetType()))
                    {
                        if (parent != dropable)
                        {
                            parent.Remove(e.Data.GetData("IxdeVexCommandItem"));
                            dropable.Drop(e.Data.GetData("IxdeVexCommandItem"));
                        }
                    }
                }
            }

            if (dragGuide == null)
            {
                dragGuide = new JCDragGuideAdorner(ItemsControl, AdornerOrientation);
                dragGuide.DataContext = this;
            }
            var adornerLaye = System.Windows.Documents.AdornerLayer.GetAdornerLayer(ItemsControl);
            adornerLaye.Remove(dragGuide);

            e.Handled = true;
        }

        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            if (dragGuide == null)
            {
                dragGuide = new JCDragGuideAdorner(ItemsControl, AdornerOrientation);
                dragGuide.DataContext = this;
            }
            var adornerLaye = System.Windows.Documents.AdornerLayer.GetAdornerLayer(ItemsControl);
            // If the ItemsControl has no adorner layer, nothing is removed and the event is left
            // unhandled.
            if (adornerLaye != null)
            {
                adornerLaye.Remove(dragGuide);
                e.Handled = true;
            }
        }

        private void AssociatedObject_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;

            if (DataType != null && e.Data.GetDataPresent("IxdeVexCommandItem"))
            {
                e.Effects = DragDropEffects.Move;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Before the guide is shown, the ItemsControl's current ItemsSource is passed to the
        /// IJCDropable DataContext, so a later Drop on this element works on that collection.
        /// </summary>
        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            if (AssociatedObject.DataContext != null)
            {
                var dropable = AssociatedObject.DataContext as IJCDropable;
                if (dropable != null)
                {
                    dropable.ItemsSource = ItemsControl.ItemsSource;
                }
            }

            if (dragGuide == null)
            {
                dragGuide = new JCDragGuideAdorner(ItemsControl, AdornerOrientation);
                dragGuide.DataContext = this;
            }

            // The caret position is measured against this element, while the adorner itself is
            // drawn on the ItemsControl.
            dragGuide.SetCaretPositionAndSize(e.GetPosition(this.AssociatedObject), this.AssociatedObject);
            var adornerLaye = System.Windows.Documents.AdornerLayer.GetAdornerLayer(ItemsControl);
            if (adornerLaye != null)
            {
                adornerLaye.Add(dragGuide);
                e.Handled = true;
            }
        }
    }
    /// <summary>
    /// Drag source: pressing the left button on the element and then moving the pointer out of it
    /// starts a move drag of the element's IJCDragable DataContext.
    /// </summary>
    public class JCFrameworkElementDragBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// The dragged DataContext is stored under this format key, and both drop behaviors look up
        /// the same string.
        /// </summary>
        public const string TYPE_NAME = "IxdeVexCommandItem";

        /// <summary>
        /// This collection is passed to the dragged object as its ItemsSource when a drag starts.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(JCFrameworkElementDragBehavior), new UIPropertyMetadata(null));

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }
        /// <summary>
        /// Set by a left button press on this element and cleared by the release or when a drag
        /// ends; MouseLeave starts a drag only while it is set.
        /// </summary>
        private bool isMouseDown = false;
        protected override void OnAttached()
        {
            base.OnAttached();
            // Preview events let the press and release be seen even when a child control handles
            // the bubbling mouse events.
            AssociatedObject.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(AssociatedObject_MouseLeftButtonDown);
            AssociatedObject.PreviewMouseLeftButtonUp += new MouseButtonEventHandler(AssociatedObject_MouseLeftButtonUp);
            AssociatedObject.PreviewMouseMove += new MouseEventHandler(AssociatedObject_MouseMove);
            AssociatedObject.MouseLeave += new MouseEventHandler(AssociatedObject_MouseLeave);

        }

        private void AssociatedObject_MouseMove(object sender, MouseEventArgs e)
        {
            if(isMouseDown)
            {
                var mouse_pos = e.GetPosition(AssociatedObject);
                // The pointer is outside the element, measured in its own coordinates from 0 to
                // ActualWidth and 0 to ActualHeight.
                if (mouse_pos.X < 0.0
                    || mouse_pos.X > AssociatedObject.ActualWidth
                    || mouse_pos.Y < 0.0
                    || mouse_pos.Y > AssociatedObject.ActualHeight)
                {
                    // Capture is released once the pointer leaves the bounds with the button down,
                    // so a capturing control no longer holds the mouse input and MouseLeave, which
                    // starts the drag, can be raised.
                    Mouse.Capture(null);
                }
            }
        }

        private void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
        {
            if(isMouseDown)
            {
                // Only an IJCDragable DataContext with AllowDrag true is dragged; otherwise
                // isMouseDown stays set until the button is released.
                var dragable = AssociatedObject.DataContext as IJCDragable;
                if (dragable != null)
                {
                    if (dragable.AllowDrag)
                    {
                        // The dragged object gets the source collection before a drop behavior
                        // calls its Remove.
                        dragable.ItemsSource = this.ItemsSource;
                        var data = new DataObject();
                        data.SetData(TYPE_NAME, AssociatedObject.DataContext);
                        // DoDragDrop blocks until the drop completes or is cancelled. isMouseDown
                        // is reset when it returns, as well as by a button-up seen on this element.
                        DragDrop.DoDragDrop(AssociatedObject, data, DragDropEffects.Move);
                        isMouseDown = false;
                    }
                }
            }
        }

        private void AssociatedObject_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = true;
        }

        private void AssociatedObject_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = false;
        }
    }
    /// <summary>
    /// Fills the adorner's whole area with gray at 30% opacity, dimming the adorned element beneath
    /// it.
    /// </summary>
    public class JCDisabledWindowAdorner : System.Windows.Documents.Adorner
    {
        private System.Windows.Media.Brush m_DisabledBrush;

        public JCDisabledWindowAdorner(UIElement adornedElement)
            : base(adornedElement)
        {
            m_DisabledBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Gray);
            m_DisabledBrush.Opacity = 0.3;
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            drawingContext.DrawRectangle(m_DisabledBrush, null, new System.Windows.Rect(0, 0, this.ActualWidth, this.ActualHeight));

            base.OnRender(drawingContext);
        }
    }
    /// <summary>
    /// ComboBox that lists the values of EnumType, optionally limited to a MinValue..MaxValue range
    /// and reversed, or wraps an enum ItemsSource that is set directly; each item shows converter
    /// text while SelectedValue gives the raw enum.
    /// </summary>
    public class JCNonFilteredEnumComboBox : ComboBox
    {
        /// <summary>
        /// Pairs a raw value with its display text; ToString returns that text, so anything that
        /// shows the item without DisplayMemberPath still shows the text.
        /// </summary>
        public class JCEnumComboBoxItemWrapper
        {
            public JCEnumComboBoxItemWrapper(object value, string stringValue)
            {
                Value = value;
                StringValue = stringValue;
            }

            public object Value
            {
                get; 
                set;
            }
            
            public string StringValue
            {
                get;
                set;
            }

            public override string ToString()
            {
                return StringValue;
            }
        }

        /// <summary>
        /// True only while OnItemsSourceChanged swaps in the wrapped list, so the nested change
        /// raised by that assignment is ignored.
        /// </summary>
        private bool m_ApplyingWarper;

        private JCEnumConverter m_EnumConverter = new JCEnumConverter();

        public JCNonFilteredEnumComboBox()
        {
            // These paths make SelectedValue the wrapper's raw value and the display its text, so
            // binding SelectedValue exchanges plain enum values.
            this.SelectedValuePath = "Value";
            this.DisplayMemberPath = "StringValue";
        }

        /// <summary>
        /// Only the first item is checked: if it is an Enum, the whole sequence is wrapped, and
        /// otherwise (an empty sequence included) it is passed on unchanged. Assigning the wrapped
        /// list calls this method again, which returns at once because of the flag; the outer call
        /// then hands the wrapped list to the base class, so the base sees one change.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (!m_ApplyingWarper)
            {
                if (newValue != null)
                {
                    var enumerator = newValue.GetEnumerator();
                    if (enumerator.MoveNext() && enumerator.Current is Enum)
                    {
                        m_ApplyingWarper = true;
                        this.ItemsSource = GetWrappedList(newValue);
                        m_ApplyingWarper = false;
                    }           
                }

                base.OnItemsSourceChanged(oldValue, ItemsSource);
            }
        }

        /// <summary>
        /// Shared change callback for EnumType, MinValue, MaxValue and IsReversed; while EnumType
        /// is null it leaves the items alone, and otherwise it rebuilds ItemsSource, which
        /// OnItemsSourceChanged then wraps.
        /// </summary>
        private static void OnEnumTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var comboBox = d as JCNonFilteredEnumComboBox;
            if (comboBox != null && comboBox.EnumType != null)
            {
                comboBox.ItemsSource = comboBox.GetValues();
            }
        }

        #region Properties
        public static readonly DependencyProperty EnumTypeProperty =
            DependencyProperty.Register("EnumType", typeof(Type), typeof(JCNonFilteredEnumComboBox), new UIPropertyMetadata(null, OnEnumTypeChanged));

        /// <summary>
        /// The default is one JCEnumConverter, created at registration and shared by every instance
        /// that does not set its own converter.
        /// </summary>
        public static readonly DependencyProperty EnumConverterProperty =
            DependencyProperty.Register("EnumConverter", typeof(IValueConverter), typeof(JCNonFilteredEnumComboBox), new UIPropertyMetadata(new JCEnumConverter()));

        /// <summary>
        /// Bounds are strings parsed by Enum.Parse against EnumType and compared with each value as
        /// integers, both ends inclusive.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue", typeof(string), typeof(JCNonFilteredEnumComboBox), new UIPropertyMetadata(null, OnEnumTypeChanged));

        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue", typeof(string), typeof(JCNonFilteredEnumComboBox), new UIPropertyMetadata(null, OnEnumTypeChanged));

        public static readonly DependencyProperty IsReversedProperty =
            DependencyProperty.Register("IsReversed", typeof(bool), typeof(JCNonFilteredEnumComboBox), new UIPropertyMetadata(false, OnEnumTypeChanged));

        public Type EnumType
        {
            get { return (Type)GetValue(EnumTypeProperty); }
            set { SetValue(EnumTypeProperty, value); }
        }

        public IValueConverter EnumConverter
        {
            get { return (IValueConverter)GetValue(EnumConverterProperty); }
            set { SetValue(EnumConverterProperty, value); }
        }

        public string MinValue
        {
            get { return (string)GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public string MaxValue
        {
            get { return (string)GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public bool IsReversed
        {
            get { return (bool)GetValue(IsReversedProperty); }
            set { SetValue(IsReversedProperty, value); }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The display text for each value is the converter's result, called with a null target
        /// type, parameter and culture, then turned into a string.
        /// </summary>
        private List<JCEnumComboBoxItemWrapper> GetWrappedList(IEnumerable enums)
        {
            List<JCEnumComboBoxItemWrapper> wrappedEnums = new List<JCEnumComboBoxItemWrapper>();
            foreach (var value in enums)
            {
                wrappedEnums.Add(new JCEnumComboBoxItemWrapper(value, EnumConverter.Convert(value, null, null, null).ToString()));
            }
            return wrappedEnums;
        }

        private Array GetValues()
        {
            // Enum.GetValues returns the values sorted by their unsigned magnitude, not in
            // declaration order.
            var values = Enum.GetValues(EnumType);
            // With no bounds the full array is returned at once, so IsReversed has an effect only
            // when at least one bound is set.
            if (MinValue == null && MaxValue == null) return values;

            object minValue = MinValue != null ? Enum.Parse(EnumType, MinValue) : null;
            object maxValue = MaxValue != null ? Enum.Parse(EnumType, MaxValue) : null;

            // A missing bound passes int.MinValue or int.MaxValue as the fallback to CastTo, which
            // leaves that side of the range open.
            int min = minValue.CastTo<int>(int.MinValue);
            int max = maxValue.CastTo<int>(int.MaxValue);
            ArrayList filteredValues = new ArrayList();
            // Example: values 0, 1, 2, 3 with MinValue naming 1 and no MaxValue keep 1, 2, 3; with
            // IsReversed true the result is 3, 2, 1.
            foreach (var item in values)
            {
                int val = item.CastTo<int>();
                if (val >= min && val <= max)
                {
                    filteredValues.Add(item);
                }
            }

            if (IsReversed)
            {
                filteredValues.Reverse();
            }
            return filteredValues.ToArray();
        }
        #endregion
    }
}
