/*
 * Builds DataGrid columns at run time from column definitions and reports when the user picks a
 * row. SetColumns sends each definition through CreateColumn, which picks a Get...Template method
 * by ColumnType. That method pairs a display element factory with an editing one, each built by a
 * Create...Cell method whose binding comes from CreateBinding. ConsultationOnly is read while
 * columns are built, so it must be set before SetColumns to drop editors and command columns.
 * Enter or double-click on a selected row raises ItemFound, and handlers read the row from
 * SelectedItem.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using OBVATO.Core.DataObjects;
using OBVATO.Utilities;

namespace OBVATO.Core.UI
{
    /// <summary>
    /// Logique d'interaction pour JCSearchPanelControl.xaml
    /// </summary>
    public partial class JCSearchPanelControl : JCCoreControl
    {
        /// <summary>
        /// Margin given on all four sides to every cell element built here, display and editing
        /// alike.
        /// </summary>
        private const double c_defaultMargin = 3.0;
        /// <summary>
        /// Size of every command button, 18 by 18, set as local values in CreateCommandCell.
        /// </summary>
        private const double c_defaultHeightButton = 18.0;
        private const double c_defaultWidthButton = 18.0;

        public JCSearchPanelControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Appends one grid column per definition, in list order, and skips definitions for which
        /// CreateColumn returns null. Existing columns are kept, so a second call adds to them
        /// rather than replacing them.
        /// </summary>
        public void SetColumns(List<JCColumnDefinition> columnDefinitions)
        {
            foreach (JCColumnDefinition columnDef in columnDefinitions)
            {
                DataGridColumn column = CreateColumn(columnDef);
                if (column != null)
                {
                    objectsDataGrid.Columns.Add(column);
                }
            }
        }

        /// <summary>
        /// Returns null for any ColumnType not handled by the switch, and for Command columns when
        /// ConsultationOnly is true; SetColumns treats null as no column. Each case expects
        /// columnDef to be the matching subclass, since the cell builders cast to it.
        /// </summary>
        private DataGridColumn CreateColumn(JCColumnDefinition columnDef)
        {
            JCDataGridTemplateColumn newColumn = null;
            switch (columnDef.Type)
            {
                case JCColumnDefinition.ColumnType.Text:
                    newColumn = GetTextTemplate(columnDef);
                    break;

                case JCColumnDefinition.ColumnType.Date:
                    newColumn = GetDateTemplate(columnDef);
                    break;

                case JCColumnDefinition.ColumnType.Bool:
                    newColumn = GetBooleanTemplate(columnDef);
                    break;

                case JCColumnDefinition.ColumnType.Integer:
                    newColumn = GetIntegerTemplate(columnDef);
                    break;

                case JCColumnDefinition.ColumnType.Decimal:
                    newColumn = GetDecimalTemplate(columnDef);
                    break;

                case JCColumnDefinition.ColumnType.StringList:
                    newColumn = GetStringListTemplate(columnDef);
                    break;

                case JCColumnDefinition.ColumnType.Command:
                    newColumn = GetCommandTemplate(columnDef);
                    break;

                case JCColumnDefinition.ColumnType.IdNumberDesc:
                    newColumn = GetIdNumberDescTemplate(columnDef);
                    break;

                case JCColumnDefinition.ColumnType.Array:
                    newColumn = GetArrayTemplate(columnDef);
                    break;

                case JCColumnDefinition.ColumnType.List:
                    newColumn = GetListTemplate(columnDef);
                    break;

                case JCColumnDefinition.ColumnType.Enum:
                    newColumn = GetEnumTemplate(columnDef);
                    break;

                case JCColumnDefinition.ColumnType.Phone:
                    newColumn = GetPhoneTemplate(columnDef);
                    break;
            }

            return newColumn;
        }

        private JCDataGridTemplateColumn GetStringListTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                CreateTextBlockCell(columnDef, HorizontalAlignment.Left),
                CreateStringListCell(columnDef));
        }

        private JCDataGridTemplateColumn GetIdNumberDescTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                CreateTextBlockCell(columnDef, HorizontalAlignment.Left),
                CreateIdNumberDescCell(columnDef));
        }

        private JCDataGridTemplateColumn GetTextTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                CreateTextBlockCell(columnDef, HorizontalAlignment.Left),
                CreateTextBoxCell(columnDef));

        }

        private JCDataGridTemplateColumn GetDateTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                CreateTextBlockCell(columnDef, HorizontalAlignment.Left),
                CreateDateCell(columnDef));
        }

        /// <summary>
        /// Checkbox columns use one builder for both templates: the display box is disabled and
        /// one-way, the editing box enabled and two-way.
        /// </summary>
        private JCDataGridTemplateColumn GetBooleanTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                CreateCheckBoxCell(columnDef, false),
                CreateCheckBoxCell(columnDef, true));
        }

        /// <summary>
        /// Integer and decimal columns right-align their display text, unlike the other text
        /// columns.
        /// </summary>
        private JCDataGridTemplateColumn GetIntegerTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                CreateTextBlockCell(columnDef, HorizontalAlignment.Right),
                CreateIntegerBoxCell(columnDef));
        }

        private JCDataGridTemplateColumn GetDecimalTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                CreateTextBlockCell(columnDef, HorizontalAlignment.Right),
                CreateDecimalBoxCell(columnDef));
        }

        /// <summary>
        /// Array columns are display only: no editing template is built even outside consultation
        /// mode, and the binding is one-way.
        /// </summary>
        private JCDataGridTemplateColumn GetArrayTemplate(JCColumnDefinition columnDef)
        {
            DataTemplate cellVisual = new DataTemplate();
            cellVisual.VisualTree = CreateArrayCell(columnDef);

            return new JCDataGridTemplateColumn(columnDef)
            {
                CellTemplate = cellVisual,
                CellEditingTemplate = null,
            };
        }

        private JCDataGridTemplateColumn GetListTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                CreateTextBlockCell(columnDef, HorizontalAlignment.Left),
                CreateComboBoxCell(columnDef));
        }

        private JCDataGridTemplateColumn GetEnumTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                CreateTextBlockCell(columnDef, HorizontalAlignment.Left),
                CreateEnumComboBoxCell(columnDef));
        }

        private JCDataGridTemplateColumn GetPhoneTemplate(JCColumnDefinition columnDef)
        {
            return GetDataGridTemplateColumn(columnDef,
                CreateTextBlockCell(columnDef, HorizontalAlignment.Left),
                CreatePhoneNumberControlCell(columnDef));
        }

        /// <summary>
        /// In consultation mode the command column is left out entirely, so no row button can run
        /// its command.
        /// </summary>
        private JCDataGridTemplateColumn GetCommandTemplate(JCColumnDefinition columnDef)
        {
            if (ConsultationOnly)
            {
                return null;
            }

            DataTemplate cellVisual = new DataTemplate();
            cellVisual.VisualTree = CreateCommandCell(columnDef);

            return new JCDataGridTemplateColumn(columnDef)
            {
                CellTemplate = cellVisual,
                CellEditingTemplate = null, //Keep the same for editing (otherwise a button will appear when line is in editing mode)
            };
        }

        /// <summary>
        /// Wraps the two factories in DataTemplates. The editing template is set only outside
        /// consultation mode and when the column is writable or has StartEdit. For example,
        /// IsReadOnly true with StartEdit null gives a null CellEditingTemplate, while IsReadOnly
        /// true with StartEdit set still gets the editor. The caller builds the editing factory
        /// either way, and it is dropped when unused.
        /// </summary>
        private JCDataGridTemplateColumn GetDataGridTemplateColumn(JCColumnDefinition columnDef, FrameworkElementFactory cellVisual, FrameworkElementFactory cellEditingVisual)
        {
            DataTemplate cellVis = new DataTemplate();
            cellVis.VisualTree = cellVisual;

            DataTemplate cellEdit = null;

            if (!ConsultationOnly)
            {
                if (!columnDef.IsReadOnly || columnDef.StartEdit != null)
                {
                    cellEdit = new DataTemplate();
                    cellEdit.VisualTree = cellEditingVisual;
                }

            }

            return new JCDataGridTemplateColumn(columnDef)
            {
                CellTemplate = cellVis,
                CellEditingTemplate = cellEdit,
            };
        }

        /// <summary>
        /// Display element for most column types: a one-way binding through the column's converter,
        /// converter parameter and string format, aligned left or right by the caller.
        /// </summary>
        private FrameworkElementFactory CreateTextBlockCell(JCColumnDefinition columnDef, HorizontalAlignment alignment = HorizontalAlignment.Left)
        {
            Binding textBinding = CreateBinding(columnDef, false, true);

            FrameworkElementFactory textFE = new FrameworkElementFactory(typeof(TextBlock));
            textFE.SetBinding(TextBlock.TextProperty, textBinding);
            textFE.SetValue(TextBlock.MarginProperty, new Thickness(c_defaultMargin));
            textFE.SetValue(TextBlock.HorizontalAlignmentProperty, alignment);
            // FindResource looks up the implicit TextBlock style from this control's resource
            // scope when the column is built and throws if none is found. The other styled editors
            // below use the same lookup.
            textFE.SetValue(TextBlock.StyleProperty, FindResource(typeof(TextBlock)));
            return textFE;
        }

        /// <summary>
        /// Expects a JCListColumnDefinition: the as cast gives null for any other type, and the
        /// Items check below then dereferences it.
        /// </summary>
        private FrameworkElementFactory CreateComboBoxCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true, true);
            JCListColumnDefinition intColumnDef = columnDef as JCListColumnDefinition;

            FrameworkElementFactory comboFe = new FrameworkElementFactory(typeof(ComboBox));

            // A fixed Items list takes precedence. Without one, ItemsSource binds to the
            // ItemsSourceBindingName path on the row's data item, so each row can offer its own
            // choices.
            if (intColumnDef.Items == null)
            {
                comboFe.SetBinding(ComboBox.ItemsSourceProperty, new Binding(intColumnDef.ItemsSourceBindingName));
            }
            else
            {
                comboFe.SetValue(ComboBox.ItemsSourceProperty, intColumnDef.Items);
            }

            // The row value is matched against the list by SelectedItem, so it has to be one of
            // the items to show as selected.
            comboFe.SetBinding(ComboBox.SelectedItemProperty, binding);
            comboFe.SetValue(ComboBox.MarginProperty, new Thickness(c_defaultMargin));
            comboFe.SetValue(ComboBox.StyleProperty, FindResource(typeof(ComboBox)));
            return comboFe;
        }

        /// <summary>
        /// Binds SelectedValue without converter, parameter or format and takes the enum type from
        /// the definition. Unlike most editors here, no style is looked up.
        /// </summary>
        private FrameworkElementFactory CreateEnumComboBoxCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true, false);
            JCEnumColumnDefinition intColumnDef = columnDef as JCEnumColumnDefinition;

            FrameworkElementFactory comboFe = new FrameworkElementFactory(typeof(JCEnumComboBox));
            comboFe.SetValue(JCEnumComboBox.EnumTypeProperty, intColumnDef.EnumType);
            comboFe.SetBinding(ComboBox.SelectedValueProperty, binding);
            comboFe.SetValue(ComboBox.MarginProperty, new Thickness(c_defaultMargin));

            return comboFe;
        }

        private FrameworkElementFactory CreateTextBoxCell(JCColumnDefinition columnDef)
        {
            Binding textBinding = CreateBinding(columnDef, true, true);

            FrameworkElementFactory textFE = new FrameworkElementFactory(typeof(TextBox));
            textFE.SetBinding(TextBox.TextProperty, textBinding);
            textFE.SetValue(TextBox.MarginProperty, new Thickness(c_defaultMargin));
            textFE.SetValue(TextBox.StyleProperty, FindResource(typeof(TextBox)));

            return textFE;
        }

        private FrameworkElementFactory CreateIntegerBoxCell(JCColumnDefinition columnDef)
        {
            // Two-way only when the column is writable. A read-only column that still gets this
            // editor through StartEdit binds one-way, so typed values do not flow back to the
            // item.
            Binding textBinding = CreateBinding(columnDef, !columnDef.IsReadOnly, true);

            FrameworkElementFactory textFE = new FrameworkElementFactory(typeof(JCIntegerBox));
            textFE.SetBinding(JCIntegerBox.ValueProperty, textBinding);

            // Minimum and maximum are set only when the definition gives them; otherwise the box
            // keeps its own defaults.
            if (((JCIntegerColumnDefinition)columnDef).MinValue.HasValue)
            {
                textFE.SetValue(JCIntegerBox.MinimumProperty, ((JCIntegerColumnDefinition)columnDef).MinValue.Value);
            }

            if (((JCIntegerColumnDefinition)columnDef).MaxValue.HasValue)
            {
                textFE.SetValue(JCIntegerBox.MaximumProperty, ((JCIntegerColumnDefinition)columnDef).MaxValue.Value);
            }

            textFE.SetValue(JCIntegerBox.MarginProperty, new Thickness(c_defaultMargin));
            textFE.SetValue(JCIntegerBox.StyleProperty, FindResource(typeof(JCIntegerBox)));

            return textFE;
        }

        private FrameworkElementFactory CreateDecimalBoxCell(JCColumnDefinition columnDef)
        {
            Binding textBinding = CreateBinding(columnDef, !columnDef.IsReadOnly, true);

            FrameworkElementFactory textFE = new FrameworkElementFactory(typeof(JCDecimalBox));
            textFE.SetBinding(JCDecimalBox.ValueProperty, textBinding);

            if (((JCDecimalColumnDefinition)columnDef).MinValue.HasValue)
            {
                textFE.SetValue(JCDecimalBox.MinimumProperty, ((JCDecimalColumnDefinition)columnDef).MinValue.Value);
            }

            if (((JCDecimalColumnDefinition)columnDef).MaxValue.HasValue)
            {
                textFE.SetValue(JCDecimalBox.MaximumProperty, ((JCDecimalColumnDefinition)columnDef).MaxValue.Value);
            }

            // A non-empty StringFormat also becomes the box's FormatExpression, on top of being
            // applied by the binding itself.
            if (!String.IsNullOrEmpty(columnDef.StringFormat))
            {
                textFE.SetValue(JCDecimalBox.FormatExpressionProperty, columnDef.StringFormat);
            }

            textFE.SetValue(JCDecimalBox.MarginProperty, new Thickness(c_defaultMargin));
            textFE.SetValue(JCDecimalBox.StyleProperty, FindResource(typeof(JCDecimalBox)));

            return textFE;
        }

        /// <summary>
        /// Expects a JCStringListColumnDefinition, whose ListName is handed to the box; any other
        /// type makes the cast throw.
        /// </summary>
        private FrameworkElementFactory CreateStringListCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true, true);

            FrameworkElementFactory strListFE = new FrameworkElementFactory(typeof(JCStringListBox));
            strListFE.SetBinding(JCStringListBox.SelectedValueProperty, binding);
            strListFE.SetValue(JCStringListBox.StringListNameProperty, ((JCStringListColumnDefinition)columnDef).ListName);
            strListFE.SetValue(JCStringListBox.MarginProperty, new Thickness(c_defaultMargin));
            return strListFE;
        }

        /// <summary>
        /// Binds the row value to the box's SelectedItem and passes the definition's Descriptors
        /// and AssociatedType to it; the cast requires a JCIdNumberDescColumnDefinition.
        /// </summary>
        private FrameworkElementFactory CreateIdNumberDescCell(JCColumnDefinition columnDef)
        {
            Binding binding = CreateBinding(columnDef, true, true);

            FrameworkElementFactory idDescFE = new FrameworkElementFactory(typeof(JCIdDescriptorBox));
            idDescFE.SetBinding(JCIdDescriptorBox.SelectedItemProperty, binding);
            idDescFE.SetValue(JCIdDescriptorBox.DescriptorsProperty, ((JCIdNumberDescColumnDefinition)columnDef).Descriptors);
            idDescFE.SetValue(JCIdDescriptorBox.AssociateTypeProperty, ((JCIdNumberDescColumnDefinition)columnDef).AssociatedType);
            idDescFE.SetValue(JCIdDescriptorBox.MarginProperty, new Thickness(c_defaultMargin));
            return idDescFE;
        }

        private FrameworkElementFactory CreateDateCell(JCColumnDefinition columnDef)
        {
            // No converter here: for date columns ConverterParameter carries a Context rather than
            // a converter argument, and it is read below only for the output date format.
            Binding dateBinding = CreateBinding(columnDef, true, false);

            FrameworkElementFactory dateFE = new FrameworkElementFactory(typeof(JCDateControl));
            dateFE.SetBinding(JCDateControl.DateProperty, dateBinding);
            // Requires ConverterParameter to be a Context with ApplicationSettings. Any other type
            // makes the cast throw while the column is being built.
            dateFE.SetValue(JCDateControl.OutputFormatProperty, ((Context)columnDef.ConverterParameter).ApplicationSettings.DateFormat);
            dateFE.SetValue(JCDateControl.CultureInfoProperty, ((JCDateColumnDefinition)columnDef).DateCultureInfo);
            dateFE.SetValue(JCDateControl.MarginProperty, new Thickness(c_defaultMargin));

            return dateFE;
        }

        private FrameworkElementFactory CreatePhoneNumberControlCell(JCColumnDefinition columnDef)
        {
            // Like dates, phone columns skip the converter and hand the Context in
            // ConverterParameter straight to the control.
            Binding phoneNumberBinding = CreateBinding(columnDef, true, false);

            FrameworkElementFactory phoneNumberFE = new FrameworkElementFactory(typeof(JCPhoneNumberControl));
            phoneNumberFE.SetBinding(JCPhoneNumberControl.PhoneNumberProperty, phoneNumberBinding);
            phoneNumberFE.SetValue(JCPhoneNumberControl.ContextProperty, (Context)columnDef.ConverterParameter);
            phoneNumberFE.SetValue(JCPhoneNumberControl.MarginProperty, new Thickness(c_defaultMargin));
            return phoneNumberFE;
        }

        /// <summary>
        /// isEditMode sets both binding direction and IsEnabled: false gives a disabled, one-way
        /// box for display, and true gives an enabled, two-way box for editing.
        /// </summary>
        private FrameworkElementFactory CreateCheckBoxCell(JCColumnDefinition columnDef, bool isEditMode)
        {
            Binding checkBinding = CreateBinding(columnDef, isEditMode, true);

            FrameworkElementFactory checkFE = new FrameworkElementFactory(typeof(CheckBox));
            checkFE.SetBinding(CheckBox.IsCheckedProperty, checkBinding);
            checkFE.SetValue(CheckBox.MarginProperty, new Thickness(c_defaultMargin));
            checkFE.SetValue(CheckBox.IsEnabledProperty, isEditMode);
            checkFE.SetValue(CheckBox.StyleProperty, FindResource(typeof(CheckBox)));

            return checkFE;
        }

        private FrameworkElementFactory CreateCommandCell(JCColumnDefinition columnDef)
        {
            // An empty path binds to the row's data item itself, so the command receives the whole
            // row object as its parameter.
            Binding checkBinding = new Binding("");

            // Expects a JCCommandColumnDefinition; for any other type intColumnDef is null and
            // setting the command throws.
            JCCommandColumnDefinition intColumnDef = columnDef as JCCommandColumnDefinition;

            FrameworkElementFactory cmdFE = new FrameworkElementFactory(typeof(JCButton));
            cmdFE.SetBinding(JCButton.CommandParameterProperty, checkBinding);
            cmdFE.SetValue(JCButton.CommandProperty, intColumnDef.Command);

            // Only a NamedRelayCommand supplies a tooltip and an icon style. The style is fetched
            // from the shared JCCoreResource dictionary by IconResourceKey, and a value that is
            // not a Style becomes null.
            if (intColumnDef.Command is NamedRelayCommand)
            {
                cmdFE.SetValue(JCButton.ToolTipProperty, (intColumnDef.Command as NamedRelayCommand).Name);
                cmdFE.SetValue(JCButton.StyleProperty, Singleton<JCCoreResource>.Instance.Dictionary[(intColumnDef.Command as NamedRelayCommand).IconResourceKey] as Style);
            }
            
            // These local values take precedence over setters in the icon style, which keeps every
            // button transparent, borderless and 18 by 18.
            cmdFE.SetValue(JCButton.BackgroundProperty, Brushes.Transparent);
            cmdFE.SetValue(JCButton.BorderThicknessProperty, new Thickness(0.0));
            cmdFE.SetValue(JCButton.HeightProperty, c_defaultHeightButton);
            cmdFE.SetValue(JCButton.WidthProperty, c_defaultWidthButton);
            cmdFE.SetValue(JCButton.MarginProperty, new Thickness(c_defaultMargin));

            return cmdFE;
        }

        /// <summary>
        /// One-way display of the bound collection through JCArrayControl; because useConverter is
        /// true, the column's converter and format still apply.
        /// </summary>
        private FrameworkElementFactory CreateArrayCell(JCColumnDefinition columnDef)
        {
            Binding textBinding = CreateBinding(columnDef, false, true);

            FrameworkElementFactory textFE = new FrameworkElementFactory(typeof(JCArrayControl));
            textFE.SetBinding(JCArrayControl.TextCollectionProperty, textBinding);
            textFE.SetValue(JCArrayControl.MarginProperty, new Thickness(c_defaultMargin));

            return textFE;
        }

        /// <summary>
        /// Shared binding builder for all cells except commands. With useConverter false,
        /// Converter, ConverterParameter and StringFormat are left unset for controls that take the
        /// raw value. isEditMode picks TwoWay, otherwise OneWay, so display cells never write back.
        /// ValidatesOnDataErrors follows the definition in both modes, so IDataErrorInfo errors on
        /// the item show on display and editor cells alike.
        /// </summary>
        private Binding CreateBinding(JCColumnDefinition columnDef, bool isEditMode, bool useConverter = true)
        {
            Binding binding = new Binding(columnDef.BindingName);

            if (useConverter)
            {
                binding.Converter = columnDef.Converter;
                binding.ConverterParameter = columnDef.ConverterParameter;
                binding.StringFormat = columnDef.StringFormat;
            }

            if (isEditMode)
            {
                binding.Mode = BindingMode.TwoWay;
            }
            else
            {
                binding.Mode = BindingMode.OneWay;
            }

            binding.ValidatesOnDataErrors = columnDef.ValidateOnError;
            return binding;
        }

        /// <summary>
        /// Read only while columns are built: true drops every editing template and every command
        /// column. Changing it after SetColumns leaves existing columns as they are. Defaults to
        /// false.
        /// </summary>
        public bool ConsultationOnly
        {
            get { return (bool)GetValue(ConsultationOnlyProperty); }
            set { SetValue(ConsultationOnlyProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ConsultationOnly.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ConsultationOnlyProperty =
            DependencyProperty.Register("ConsultationOnly", typeof(bool), typeof(JCSearchPanelControl), new UIPropertyMetadata(false));

        /// <summary>
        /// Raised when the user confirms the selected row by Enter or double-click. The sender is
        /// this control and the EventArgs argument is null, so handlers read the row from
        /// SelectedItem.
        /// </summary>
        public event EventHandler ItemFound;

        private void NotifyItemFound()
        {
            if (ItemFound != null)
            {
                ItemFound(this, null);
            }
        }

        /// <summary>
        /// Enter with no selected row is left unhandled and raises nothing.
        /// </summary>
        private void objectsDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (objectsDataGrid.SelectedItem != null)
                {
                    // Marking the key handled stops later handlers on the event route from also
                    // acting on this Enter.
                    e.Handled = true;
                    NotifyItemFound();

                }
            }
        }

        /// <summary>
        /// Unlike the Enter path, the mouse event is not marked handled. A double-click while no
        /// row is selected raises nothing.
        /// </summary>
        private void objectsDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (objectsDataGrid.SelectedItem != null)
            {
                NotifyItemFound();
            }
        }

        /// <summary>
        /// Row currently selected in the grid, or null when there is none; it has no setter.
        /// </summary>
        public object SelectedItem
        {
            get
            {
                return this.objectsDataGrid.SelectedItem;
            }
        }
    }
}
