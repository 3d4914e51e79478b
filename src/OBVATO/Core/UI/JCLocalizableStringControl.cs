using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace OBVATO.Core.UI
{
	/// <summary>
	/// Edits a text in French and in English (a LocalizableString: its values by language code).
	/// By default it edits the Name of its data context.
	/// </summary>
	public class JCLocalizableStringControl : JCCoreControl
	{
		public static readonly DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(object), typeof(JCLocalizableStringControl),
				new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

		public JCLocalizableStringControl()
		{
			SetBinding(ValueProperty, new Binding("Name"));

			var grid = new Grid();
			grid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			grid.ColumnDefinitions.Add(new ColumnDefinition());
			grid.RowDefinitions.Add(new RowDefinition());
			grid.RowDefinitions.Add(new RowDefinition());
			AddLine(grid, 0, UIStrings.LanguageFrench, "fr");
			AddLine(grid, 1, UIStrings.LanguageEnglish, "en");
			Content = grid;
		}

		/// <summary>
		/// The localizable text edited.
		/// </summary>
		public object Value
		{
			get { return GetValue(ValueProperty); }
			set { SetValue(ValueProperty, value); }
		}

		/// <summary>
		/// Selects the text of the first language, so typing replaces it (a new item's name).
		/// </summary>
		public void SelectAllText()
		{
			m_FirstBox.Focus();
			m_FirstBox.SelectAll();
		}

		private TextBox m_FirstBox;

		private void AddLine(Grid grid, int row, string label, string language)
		{
			var text = new TextBlock() { Text = label, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 5, 2) };
			Grid.SetRow(text, row);
			var box = new TextBox() { Margin = new Thickness(0, 0, 0, 2) };
			box.SetBinding(TextBox.TextProperty, new Binding("Value[" + language + "]") { Source = this, Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
			box.SetBinding(TextBox.IsReadOnlyProperty, new Binding("IsReadOnly") { Source = this });
			if (m_FirstBox == null)
				m_FirstBox = box;
			Grid.SetRow(box, row);
			Grid.SetColumn(box, 1);
			grid.Children.Add(text);
			grid.Children.Add(box);
		}
	}
}
