using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// A button that runs its command, beside a drop button that opens the list of its other
	/// commands (NamedRelayCommand: the name is the menu entry).
	/// </summary>
	public class JCDropDownButton : Control
	{
		public static readonly DependencyProperty CommandProperty =
			DependencyProperty.Register("Command", typeof(ICommand), typeof(JCDropDownButton), new PropertyMetadata(null));

		public static readonly DependencyProperty CommandListProperty =
			DependencyProperty.Register("CommandList", typeof(IEnumerable), typeof(JCDropDownButton), new PropertyMetadata(null));

		public static readonly DependencyProperty ButtonStyleProperty =
			DependencyProperty.Register("ButtonStyle", typeof(Style), typeof(JCDropDownButton), new PropertyMetadata(null));

		public static readonly DependencyProperty DropButtonStyleProperty =
			DependencyProperty.Register("DropButtonStyle", typeof(Style), typeof(JCDropDownButton), new PropertyMetadata(null));

		private readonly ContextMenu m_Menu;

		public JCDropDownButton()
		{
			var main = new Button();
			main.SetBinding(Button.CommandProperty, new Binding("Command") { Source = this });
			main.SetBinding(FrameworkElement.StyleProperty, new Binding("ButtonStyle") { Source = this });

			var drop = new ToggleButton();
			drop.SetBinding(FrameworkElement.StyleProperty, new Binding("DropButtonStyle") { Source = this });

			var itemStyle = new Style(typeof(MenuItem));
			itemStyle.Setters.Add(new Setter(HeaderedItemsControl.HeaderProperty, new Binding("Name")));
			itemStyle.Setters.Add(new Setter(MenuItem.CommandProperty, new Binding(".")));
			m_Menu = new ContextMenu() { PlacementTarget = drop, Placement = PlacementMode.Bottom, ItemContainerStyle = itemStyle };
			m_Menu.SetBinding(ItemsControl.ItemsSourceProperty, new Binding("CommandList") { Source = this });
			m_Menu.Closed += (s, e) => drop.IsChecked = false;
			drop.Checked += (s, e) => m_Menu.IsOpen = true;

			var panel = new StackPanel() { Orientation = Orientation.Horizontal };
			panel.Children.Add(main);
			panel.Children.Add(drop);

			var template = new ControlTemplate(typeof(JCDropDownButton));
			var border = new FrameworkElementFactory(typeof(Border));
			border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(BorderThicknessProperty));
			border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(BorderBrushProperty));
			border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(BackgroundProperty));
			var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
			presenter.SetValue(ContentPresenter.ContentProperty, panel);
			border.AppendChild(presenter);
			template.VisualTree = border;
			Template = template;
		}

		public ICommand Command
		{
			get { return (ICommand)GetValue(CommandProperty); }
			set { SetValue(CommandProperty, value); }
		}

		public IEnumerable CommandList
		{
			get { return (IEnumerable)GetValue(CommandListProperty); }
			set { SetValue(CommandListProperty, value); }
		}

		public Style ButtonStyle
		{
			get { return (Style)GetValue(ButtonStyleProperty); }
			set { SetValue(ButtonStyleProperty, value); }
		}

		public Style DropButtonStyle
		{
			get { return (Style)GetValue(DropButtonStyleProperty); }
			set { SetValue(DropButtonStyleProperty, value); }
		}
	}
}
